using System;
using System.ComponentModel;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Render.Pcl;

namespace Mivoza.Pdf.Rendering.RenderingSurfaces
{
	/// <summary>
	/// Represents 4 channel 8 bits per channel (RGBA) rendering surface. Provides direct access to underlying bitmap.
	/// </summary>
	public class PdfRgbaIntRenderingSurface : PdfRenderingSurface, IPdfIntBitmapSurface
	{
		private int[] bitmap;

		/// <summary>
		/// Creates a new <see cref="PdfRgbaIntRenderingSurface"/> class instance.
		/// </summary>
		/// <param name="width">Width.</param>
		/// <param name="height">Height.</param>
		public PdfRgbaIntRenderingSurface(int width, int height)
			: this(0, 0, width, height)
		{
		}

		/// <summary>
		/// Initialize empty instance.
		/// </summary>
		public PdfRgbaIntRenderingSurface()
		{
			AttachView(0, 0, 0, 0);
		}

		internal PdfRgbaIntRenderingSurface(int x, int y, int width, int height)
		{
			AttachView(x, y, width, height);
		}

		/// <summary>
		/// Returns image bitmap.
		/// </summary>
		public int[] Bitmap
		{
			get { return bitmap; }
		}

		internal override void AttachView(int x, int y, int width, int height)
		{
			hasAlphaChannel = true;

			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
			// One int per pixel holds all four channels, with R in the top byte and A in the
			// bottom byte, as GetPixel and SetPixel unpack and pack them.
			bitmap = new int[(width * height)];
			channelCount = 4;
			colorSpace = new PdfRgbColorSpace();
			type = PdfRenderingSurfaceType.RgbaInt;
			rawBitmap = bitmap;
		}

		internal override PdfRenderingSurface CreateInstance()
		{
			// The new surface shares the int array by reference and has zero dimensions.
			var r = new PdfRgbaIntRenderingSurface(0, 0);
			r.bitmap = bitmap;

			return r;
		}

		/// <summary>
		/// Creates compatible surface that can be used as drawing surface for transparency groups.
		/// </summary>
		/// <param name="x">X.</param>
		/// <param name="y">Y.</param>
		/// <param name="width">Width.</param>
		/// <param name="height">Height.</param>
		/// <param name="copyData">Specifies whether to copy current surface data to compatible surface.</param>
		/// <returns><see cref="PdfRenderingSurface"/> instance.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override PdfRenderingSurface CreateCompatibleSurface(int x, int y, int width, int height, bool copyData)
		{
			var result = new PdfRgbaIntRenderingSurface(x, y, width, height);

			if(copyData)
			{
				for(int i = 0; i < height; i++)
				{
					// Offsets count ints, not bytes, so there is no multiplication by 4, unlike
					// the byte RGBA surface.
					Array.Copy(bitmap, (((y - this.y + i)*this.width) + (x - this.x)), result.bitmap, i*width, width);
				}
			}

			return result;
		}

		/// <summary>
		/// Clears the surface.
		/// </summary>
		/// <param name="color">Fill color</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void Clear(int color)
		{
			for(int i = 0; i < bitmap.Length; i++)
			{
				bitmap[i] = color;
			}
		}

		/// <summary>
		/// Returns the color of a pixel.
		/// </summary>
		/// <param name="x">X.</param>
		/// <param name="y">Y</param>
		/// <param name="color">Array corresponding to the color.</param>
		/// <param name="colorOffset">Initial offset within the array.</param>
		/// <returns>Number of array elements corresponding to the pixel read.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override int GetPixel(int x, int y, byte[] color, int colorOffset)
		{
			// Unpacks the channels most significant byte first into four consecutive bytes.
			// 0x11223344 becomes 11, 22, 33, 44.
			int c = bitmap[y*width + x];
			color[colorOffset] = (byte) ((c >> 24) & 255);
			color[colorOffset + 1] = (byte) ((c >> 16) & 255);
			color[colorOffset + 2] = (byte) ((c >> 8) & 255);
			color[colorOffset + 3] = (byte) ((c) & 255);

			return channelCount;
		}

		/// <summary>
		/// Sets the color of a pixel.
		/// </summary>
		/// <param name="x">X.</param>
		/// <param name="y">Y.</param>
		/// <param name="color">Array corresponding to the color.</param>
		/// <param name="colorOffset">Initial offset within the array.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void SetPixel(int x, int y, byte[] color, int colorOffset)
		{
			// Packs the bytes most significant first. Because each byte is at most 255 and the
			// shifts do not overlap, the addition acts like a bitwise OR. A first byte of 128 or
			// more makes the int negative, which the masked unpacking handles.
			int c = (color[colorOffset] << 24) + (color[colorOffset + 1] << 16) + (color[colorOffset + 2] << 8) + color[colorOffset + 3];
			bitmap[y*width + x] = c;
		}

		/// <summary>
		/// Reads the color values of a row of pixels that begins at the desired location.
		/// </summary>
		/// <param name="x">Destination x coordinate.</param>
		/// <param name="y">Destination y coordinate.</param>
		/// <param name="width">Total number of pixels to read.</param>
		/// <param name="span">Array to store the color data in.</param>
		/// <param name="spanOffset">Initial offset with <paramref name="span"/> that the color data is stored in.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void GetSpan(int x, int y, int width, byte[] span, int spanOffset)
		{
			for(int i = 0; i < width; i++)
			{
				GetPixel(x + i, y, span, spanOffset);
				spanOffset += 4;
			}
		}

		/// <summary>
		/// Writes the color values of a row of pixels that begins at the desired location.
		/// <param name="x">Destination x coordinate.</param>
		/// <param name="y">Destination y coordinate.</param>
		/// <param name="width">Total number of pixels to write.</param>
		/// <param name="span">Color array data.</param>
		/// <param name="spanOffset">Offset in <paramref name="span"/> array.</param>
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void SetSpan(int x, int y, int width, byte[] span, int spanOffset)
		{
			int soffset = 0;

			while(width-- > 0)
			{
				// Each pixel's source bytes start 4 bytes further into span, at spanOffset +
				// soffset*4.
				SetPixel(x + soffset, y, span, spanOffset + (soffset << 2));
				soffset++;
			}
		}

		internal override void WriteTo(System.IO.Stream stream)
		{
			// Converts the ints in chunks of up to 8192 pixels, which is 32768 bytes per Write.
			// Each int is written as four big-endian bytes, matching GetPixel order.
			int bufferSize = System.Math.Min(8192, bitmap.Length);
			int count = bitmap.Length;
			int spax = 0;
			int items = 0;
			byte[] buffer = new byte[bufferSize*4];

			while(count > 0)
			{
				items = 0;

				for(int i = 0; i < bufferSize; i++)
				{
					buffer[items*4] = (byte) ((bitmap[spax] >> 24) & 255);
					buffer[items*4 + 1] = (byte) ((bitmap[spax] >> 16) & 255);
					buffer[items*4 + 2] = (byte) ((bitmap[spax] >> 8) & 255);
					buffer[items*4 + 3] = (byte) ((bitmap[spax]) & 255);

					spax++;
					items++;
				}

				stream.Write(buffer, 0, items*4);
				count -= bufferSize;
				// The last chunk shrinks to the leftover pixel count, so the inner loop never
				// reads past the end. For example, 10000 pixels are written as 8192 and then 1808.
				// An empty bitmap writes nothing.
				bufferSize = System.Math.Min(8192, count);
			}
		}

		internal override PdfRenderingSurfaceDeviceStream AttachDevice()
		{
			return new PdfRgbaIntRenderingSurfaceStream(this);
		}

		internal override PdfRenderingSurfaceStream DisableCommand()
		{
			return new PdfRgbaIntRenderingSurfaceStream(this);
		}

		internal override bool CanHoldSize(int width, int height)
		{
			// This counts pixels, since each int is one whole pixel.
			return (width*height) <= bitmap.Length;
		}
	}
}

using System.ComponentModel;
using System.IO;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Render.Pcl;

namespace Mivoza.Pdf.Rendering.RenderingSurfaces
{
	/// <summary>
	/// Represents 4 channel 8 bits per channel (RGBA) rendering surface. Provides direct access to underlying bitmap.
	/// </summary>
	public class PdfRgbaByteRenderingSurface : PdfRenderingSurface, IPdfByteBitmapSurface
	{
		private byte[] bitmap;

		/// <summary>
		/// Creates a new <see cref="PdfRgbaByteRenderingSurface"/> class instance.
		/// </summary>
		/// <param name="width">Width.</param>
		/// <param name="height">Height.</param>
		public PdfRgbaByteRenderingSurface(int width, int height)
			: this(0, 0, width, height)
		{
		}

		/// <summary>
		/// Initialize empty instance.
		/// </summary>
		public PdfRgbaByteRenderingSurface()
		{
			AttachView(0, 0, 0, 0);
		}

		internal PdfRgbaByteRenderingSurface(int x, int y, int width, int height)
		{
			AttachView(x, y, width, height);
		}

		/// <summary>
		/// Returns image bitmap.
		/// </summary>
		public byte[] Bitmap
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
			// Four bytes per pixel are stored in R, G, B, A order, and the buffer is also
			// published as rawBitmap.
			bitmap = new byte[(width * height * 4)];
			channelCount = 4;
			colorSpace = new PdfRgbColorSpace();
			type = PdfRenderingSurfaceType.RgbaByte;
			rawBitmap = bitmap;
		}

		internal override PdfRenderingSurface CreateInstance()
		{
			// Shares the same bitmap array rather than copying it. The clone's own width and
			// height are 0.
			var r = new PdfRgbaByteRenderingSurface(0, 0);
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
			var result = new PdfRgbaByteRenderingSurface(x, y, width, height);

			if(copyData)
			{
				for(int i = 0; i < height; i++)
				{
					// Copies one row per iteration. The source offset is local (x, y) times 4. For
					// example, with this.width 100, x - this.x = 5 and y - this.y + i = 2, it
					// starts at (2*100+5)*4 = 820.
					System.Array.Copy(bitmap, (((y - this.y + i)*this.width) + (x - this.x))*4, result.bitmap, i*width*4, width*4);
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
			// The int is split with its most significant byte first. 0xAABBCCDD fills each pixel
			// as AA, BB, CC, DD in bitmap order.
			byte color1 = (byte) ((color >> 24) & 255);
			byte color2 = (byte) ((color >> 16) & 255);
			byte color3 = (byte) ((color >> 8) & 255);
			byte color4 = (byte) ((color) & 255);

			for(int i = 0; i < bitmap.Length; i = i + 4)
			{
				bitmap[i] = color1;
				bitmap[i + 1] = color2;
				bitmap[i + 2] = color3;
				bitmap[i + 3] = color4;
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
			// Shifting left by 2 multiplies by 4. Pixel (3, 1) on a 10-wide surface starts at byte
			// (1*10+3)*4 = 52.
			int index = ((y*width + x) << 2);
			System.Array.Copy(bitmap, index, color, colorOffset, 4);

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
			int index = ((y*width + x) << 2);

			System.Array.Copy(color, colorOffset, bitmap, index, 4);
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
			int index = ((y*this.width + x) << 2);

			// width here is the pixel count of the span, not the surface width. It copies width*4
			// bytes from one row, and a span that runs past the row end spills into the next row.
			System.Array.Copy(bitmap, index, span, spanOffset, (width << 2));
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
			int index = ((y*this.width + x) << 2);

			System.Array.Copy(span, spanOffset, bitmap, index, (width << 2));
		}

		internal override void WriteTo(Stream stream)
		{
			stream.Write(bitmap, 0, width*height*4);
		}

		internal override PdfRenderingSurfaceDeviceStream AttachDevice()
		{
			return new PdfRgbaByteRenderingSurfaceStream(this);
		}

		internal override PdfRenderingSurfaceStream DisableCommand()
		{
			return new PdfRgbaByteRenderingSurfaceStream(this);
		}

		internal override bool CanHoldSize(int width, int height)
		{
			// Reports whether width*height pixels at 4 bytes each fit in the existing buffer.
			return (width*height*4) <= bitmap.Length;
		}
	}
}

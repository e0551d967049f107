using System.ComponentModel;
using System.IO;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Render.Pcl;

namespace Mivoza.Pdf.Rendering.RenderingSurfaces
{
	/// <summary>
	/// Represents 1 channel 8 bits per channel (gray) rendering surface.
	/// </summary>
	public class PdfGrayscaleByteRenderingSurface : PdfRenderingSurface, IPdfByteBitmapSurface
	{
		private byte[] bitmap;

		/// <summary>
		/// Creates a new <see cref="PdfGrayscaleByteRenderingSurface"/> class instance.
		/// </summary>
		/// <param name="width">Width.</param>
		/// <param name="height">Height.</param>
		public PdfGrayscaleByteRenderingSurface(int width, int height)
			: this(0, 0, width, height)
		{
			hasAlphaChannel = false;
		}

		/// <summary>
		/// Initialize empty instance.
		/// </summary>
		public PdfGrayscaleByteRenderingSurface()
		{
			AttachView(0, 0, 0, 0);
		}

		internal PdfGrayscaleByteRenderingSurface(int x, int y, int width, int height)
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
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
			// One byte per pixel is stored, even though channelCount below is 2. The second
			// channel is an alpha value of 255 that is added on read.
			bitmap = new byte[(width*height)];
			channelCount = 2;
			colorSpace = new PdfGrayColorSpace();
			type = PdfRenderingSurfaceType.GrayscaleByte;
		}

		internal override PdfRenderingSurface CreateInstance()
		{
			// The new instance shares this bitmap array and does not copy it, so writes through
			// either surface show up in both. Its width and height stay at 0.
			var r = new PdfGrayscaleByteRenderingSurface(0, 0);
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
			// Gray is widened to interleaved gray/alpha pairs. For pixel (i, j) the gray byte goes
			// to ((i*width)+j)*2 and the alpha byte at +1 is set to 255, fully opaque.
			var result = new NChannelRenderingSurface(x, y, width, height, 2);

			if(copyData)
			{
				for(int i = 0; i < height; i++)
				{
					for(int j = 0; j < width; j++)
					{
						// The source coordinates are converted from absolute to local by
						// subtracting this surface's own x and y origin. The requested rectangle
						// must lie inside this surface.
						result.Bitmap[((i*width) + j)*2] = bitmap[((y - this.y + i)*this.width) + (x - this.x + j)];
						result.Bitmap[(((i*width) + j)*2) + 1] = 255;
					}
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
				bitmap[i] = (byte) color;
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
			// Reads two elements, gray then a constant 255 alpha, so color needs room at
			// colorOffset + 1.
			color[colorOffset] = bitmap[(y*width) + x];
			color[colorOffset + 1] = 255;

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
			bitmap[(y*width) + x] = color[colorOffset];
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
				span[spanOffset] = bitmap[(y*this.width) + x + i];
				span[spanOffset + 1] = 255;

				// The span stride is 2 bytes per pixel, matching the gray/alpha layout produced by
				// GetSpan.
				spanOffset += 2;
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
			for(int i = 0; i < width; i++)
			{
				bitmap[(y*this.width) + x + i] = span[spanOffset];
				spanOffset += 2;
			}
		}

		internal override void WriteTo(Stream stream)
		{
			// Writes width*height bytes rather than bitmap.Length, so a shared or larger buffer is
			// cut to the current size.
			stream.Write(bitmap, 0, width*height);
		}

		internal override PdfRenderingSurfaceDeviceStream AttachDevice()
		{
			return new PdfGrayscaleByteRenderingSurfaceStream(this);
		}

		internal override PdfRenderingSurfaceStream DisableCommand()
		{
			return new PdfGrayscaleByteRenderingSurfaceMaskStream(this);
		}

		internal override bool CanHoldSize(int width, int height)
		{
			return (width*height) <= bitmap.Length;
		}
	}
}

using System;
using System.ComponentModel;
using System.IO;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Render.Pcl;

namespace Mivoza.Pdf.Rendering.RenderingSurfaces
{
	/// <summary>
	/// Represents 3 channel 8 bits per channel (RGB) rendering surface. Provides direct access to underlying bitmap.
	/// </summary>
	public class PdfRgbByteRenderingSurface : PdfRenderingSurface, IPdfByteBitmapSurface
	{
		private byte[] bitmap;

		/// <summary>
		/// Creates a new <see cref="PdfRgbByteRenderingSurface"/> class instance.
		/// </summary>
		/// <param name="width">Width.</param>
		/// <param name="height">Height.</param>
		public PdfRgbByteRenderingSurface(int width, int height)
			: this(0, 0, width, height)
		{
			hasAlphaChannel = false;
		}

		/// <summary>
		/// Initialize empty instance.
		/// </summary>
		public PdfRgbByteRenderingSurface()
		{
			AttachView(0, 0, 0, 0);
		}

		internal PdfRgbByteRenderingSurface(int x, int y, int width, int height)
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
			// Three bytes per pixel are stored, but channelCount is 4 because reads append an
			// alpha value of 255 and spans use a 4-byte stride.
			bitmap = new byte[(width * height * 3)];
			channelCount = 4;
			colorSpace = new PdfRgbColorSpace();
			type = PdfRenderingSurfaceType.RgbByte;
		}

		internal override PdfRenderingSurface CreateInstance()
		{
			var r = new PdfRgbByteRenderingSurface(0, 0);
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
			// Transparency groups need alpha, so the layer is RGBA. Each copied pixel receives its
			// 3 RGB bytes plus an opaque alpha of 255.
			var result = new PdfRgbaByteRenderingSurface(x, y, width, height);

			if(copyData)
			{
				for(int i = 0; i < height; i++)
				{
					for(int j = 0; j < width; j++)
					{
						int sindex = (((y - this.y + i)*this.width) + (x - this.x + j))*3;
						int dindex = ((i*width) + j)*4;

						Array.Copy(bitmap, sindex, result.Bitmap, dindex, 3);
						result.Bitmap[dindex + 3] = 255;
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
			// Only the low 24 bits are used, in R, G, B order. Bits 24 to 31 of color are ignored.
			byte color1 = (byte) ((color >> 16) & 255);
			byte color2 = (byte) ((color >> 8) & 255);
			byte color3 = (byte) ((color) & 255);

			for(int i = 0; i < bitmap.Length; i = i + 3)
			{
				bitmap[i] = color1;
				bitmap[i + 1] = color2;
				bitmap[i + 2] = color3;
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
			int index = (y*width + x)*3;
			System.Array.Copy(bitmap, index, color, colorOffset, 3);
			color[colorOffset + 3] = 255;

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
			int index = (y*width + x)*3;
			System.Array.Copy(color, colorOffset, bitmap, index, 3);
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
			// The source steps 3 bytes per pixel and the destination steps 4, with each
			// destination pixel padded with alpha 255.
			int index = (y*this.width + x)*3;

			for(int i = 0; i < width; i++)
			{
				System.Array.Copy(bitmap, index, span, spanOffset, 3);
				span[spanOffset + 3] = 255;

				index += 3;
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
			int dindex = (y*this.width + x)*3;

			for(int i = 0; i < width; i++)
			{
				// Takes the first 3 bytes of each 4-byte input pixel and drops the alpha byte.
				System.Array.Copy(span, spanOffset, bitmap, dindex, 3);
				spanOffset += 4;
				dindex += 3;
			}
		}

		internal override void WriteTo(Stream stream)
		{
			stream.Write(bitmap, 0, width*height*3);
		}

		internal override PdfRenderingSurfaceDeviceStream AttachDevice()
		{
			return new PdfRgbByteRenderingSurfaceStream(this);
		}

		internal override PdfRenderingSurfaceStream DisableCommand()
		{
			return new PdfRgbByteRenderingSurfaceMaskStream(this);
		}


		internal override bool CanHoldSize(int width, int height)
		{
			// Reports whether width*height pixels at 3 bytes each fit in the current buffer.
			return (width*height*3) <= bitmap.Length;
		}
	}
}

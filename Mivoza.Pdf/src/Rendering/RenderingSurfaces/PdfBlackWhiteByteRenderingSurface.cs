using System;
using System.ComponentModel;
using System.IO;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Render.Pcl;
using Mivoza.Pdf.Rendering.Imaging;

namespace Mivoza.Pdf.Rendering.RenderingSurfaces
{
	/// <summary>
	/// Represents 1 channel black and white byte rendering surface.
	/// </summary>
	public class PdfBlackWhiteByteRenderingSurface : PdfRenderingSurface, IPdfByteBitmapSurface
	{
		private byte[] bitmap;
		private PdfBinarizationFilter binarizationFilter;

		/// <summary>
		/// Creates a new <see cref="PdfBlackWhiteByteRenderingSurface"/> class instance.
		/// </summary>
		/// <param name="width">Width.</param>
		/// <param name="height">Height.</param>
		public PdfBlackWhiteByteRenderingSurface(int width, int height)
			: this(0, 0, width, height)
		{
		}

		/// <summary>
		/// Initialize empty instance.
		/// </summary>
		public PdfBlackWhiteByteRenderingSurface()
		{
			AttachView(0, 0, 0, 0);
		}

		internal PdfBlackWhiteByteRenderingSurface(int x, int y, int width, int height)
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

		/// <summary>
		/// Gets or sets binarization filter used to render content.
		/// </summary>
		public PdfBinarizationFilter BinarizationFilter
		{
			get { return binarizationFilter; }
			set
			{
				if(value == null)
				{
					throw new ArgumentNullException("value");
				}

				binarizationFilter = value;
			}
		}

		internal override void AttachView(int x, int y, int width, int height)
		{
			hasAlphaChannel = false;
			// The filter defaults to Floyd-Steinberg dithering, and a filter set before
			// re-attaching is kept.
			if(binarizationFilter == null)
			{
				binarizationFilter = new PdfFloydSteinbergDitheringFilter();
			}

			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
			// Rows are packed one bit per pixel and each row is rounded up to whole bytes. For
			// example, a width of 10 gives (10 + 7) >> 3 = 2 bytes per row, so a 10x3 surface
			// holds 6 bytes.
			bitmap = new byte[(((width + 7) >> 3) * height)];
			channelCount = 1;
			colorSpace = new PdfGrayColorSpace();
			type = PdfRenderingSurfaceType.BlackWhiteByte;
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
			// The layered surface is always a two-channel NChannelRenderingSurface. copyData is
			// not used here, so the new surface never receives this surface's pixels.
			return new NChannelRenderingSurface(x, y, width, height, 2);
		}

		/// <summary>
		/// Clears the surface.
		/// </summary>
		/// <param name="color">Fill color</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void Clear(int color)
		{
			// Each byte covers eight pixels, so the low byte of color is written as a whole
			// 8-pixel bit pattern. A value of 0xFF sets every bit in the byte.
			for(int i = 0; i < bitmap.Length; i++)
			{
				bitmap[i] = (byte)color;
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
			// Returns zero elements read and leaves color untouched.
			return 0;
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
		}

		internal override void WriteTo(Stream stream)
		{
			stream.Write(bitmap, 0, bitmap.Length);
		}

		internal override PdfRenderingSurfaceDeviceStream AttachDevice()
		{
			return null;
		}

		internal override PdfRenderingSurfaceStream DisableCommand()
		{
			return new PdfBlackWhiteByteRenderingSurfaceStream(this);
		}

		internal override bool CanHoldSize(int width, int height)
		{
			// This reports whether a width x height image fits in the current buffer, using the
			// same rounded-up byte-per-row size as AttachView.
			return (((width + 7) >> 3) * height) <= bitmap.Length;
		}
	}
}

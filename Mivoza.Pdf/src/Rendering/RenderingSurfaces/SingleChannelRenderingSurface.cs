using System;
using System.ComponentModel;
using System.IO;
using Mivoza.Pdf.Render.Pcl;
using Mivoza.Pdf.Rendering.Imaging;

namespace Mivoza.Pdf.Rendering.RenderingSurfaces
{
	/// <summary>
	/// Represents 1 channel 8 bits per channel rendering surface. Provides direct access to underlying bitmap.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class SingleChannelRenderingSurface : PdfRenderingSurface, IPdfByteBitmapSurface
	{
		private byte[] bitmap;

		/// <summary>
		/// Creates a new <see cref="SingleChannelRenderingSurface"/> class instance.
		/// </summary>
		/// <param name="width">Width.</param>
		/// <param name="height">Height.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public SingleChannelRenderingSurface(int width, int height)
			: this(0, 0, width, height)
		{
		}

		/// <summary>
		/// Creates a new <see cref="SingleChannelRenderingSurface"/> class instance.
		/// </summary>
		/// <param name="x">X coordinate.</param>
		/// <param name="y">Y coordinate.</param>
		/// <param name="width">Width.</param>
		/// <param name="height">Height.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public SingleChannelRenderingSurface(int x, int y, int width, int height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
			// One byte per pixel with no colour space or surface type assigned. Unlike the other
			// surfaces, this sets its fields directly rather than through AttachView.
			bitmap = new byte[(width*height)];
			channelCount = 1;
		}

		/// <summary>
		/// Returns image bitmap.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public byte[] Bitmap
		{
			get { return bitmap; }
		}

		internal override PdfRenderingSurface CreateInstance()
		{
			var r = new SingleChannelRenderingSurface(0, 0);
			// The returned surface shares this byte array and has zero size.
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
			var result = new SingleChannelRenderingSurface(x, y, width, height);

			if(copyData)
			{
				for(int i = 0; i < height; i++)
				{
					// Copies the requested rectangle row by row from local coordinates. The
					// rectangle must lie inside this surface, or Array.Copy throws.
					Array.Copy(bitmap, (((y - this.y + i) * this.width) + (x - this.x)) , result.bitmap, i * width, width);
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
			color[colorOffset] = bitmap[(y * width) + x];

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
			// Copies width bytes straight through, since the span layout matches the bitmap with
			// one element per pixel.
			System.Array.Copy(bitmap, (y*this.width) + x, span, spanOffset, width);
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
			System.Array.Copy(span, spanOffset, bitmap, (y*this.width) + x, width);
		}

		internal override void WriteTo(Stream stream)
		{
			stream.Write(bitmap, 0, bitmap.Length);
		}

		internal override bool CanHoldSize(int width, int height)
		{
			return (width*height) <= bitmap.Length;
		}
	}
}

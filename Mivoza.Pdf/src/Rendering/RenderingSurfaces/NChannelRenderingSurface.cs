namespace Mivoza.Pdf.Rendering.RenderingSurfaces
{
    using System;
    using Graphics;
    using System.ComponentModel;
    using System.IO;
    using Mivoza.Pdf.Render.Pcl;

    /// <summary>
    /// Represents N channel rendering surface.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
	public class NChannelRenderingSurface : PdfRenderingSurface, PackageManager
	{
		byte[] _bitmap;

        /// <summary>
        /// Creates instance of NChannelRenderingSurface.
        /// </summary>
        /// <param name="width">Width of the rendering surface, in pixels.</param>
        /// <param name="height">Height of the rendering surface, in pixels.</param>
        /// <param name="channelCount">Number of channels in rendering surface.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public NChannelRenderingSurface(int width, int height, int channelCount)
			: this(0, 0, width, height, channelCount)
		{
            
		}

        /// <summary>
        /// Creates instance of NChannelRenderingSurface.
        /// </summary>
        /// <param name="x">Horizontal offset between top left rendering surface corner and device space.</param>
        /// <param name="y">Vertical offset between top left rendering surface corner and device space.</param>
        /// <param name="width">Width of the rendering surface, in pixels.</param>
        /// <param name="height">Height of the rendering surface, in pixels.</param>
        /// <param name="channelCount">Number of channels in rendering surface.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
		public NChannelRenderingSurface(int x, int y, int width, int height, int channelCount)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
			// One buffer holds every channel of every pixel, row after row. For example, 10x4
			// pixels with 5 channels needs 200 bytes.
			_bitmap = new byte[width * height * channelCount];
			this.channelCount = channelCount;

			// Only channel counts 5 and 2 get a colour space here. Any other count leaves
			// colorSpace as the base class set it.
			if (channelCount == 5)
			{
				this.colorSpace = new PdfCmykColorSpace();
			}

			if (channelCount == 2)
			{
				this.colorSpace = new PdfGrayColorSpace();
			}
		}

        /// <summary>
        /// Gets rendering surface bitmap.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
		public byte[] Bitmap
		{
			// Returns the live buffer, not a copy, so writes through it change the surface
			// directly.
			get { return _bitmap; }
		}

        /// <summary>
        /// The new surface shares this surface's byte array, so drawing on either one shows in
        /// both.
        /// </summary>
        internal override PdfRenderingSurface CreateInstance()
        {
            NChannelRenderingSurface bitmap = new NChannelRenderingSurface(0, 0, 1);
            bitmap._bitmap = _bitmap;
            return bitmap;
        }
        
        /// <summary>
        /// Creates compatible rendering surface.
        /// </summary>
        /// <param name="x">Horizontal offset between origin of new rendering surface and device space.</param>
        /// <param name="y">Vertical offset between origin of new rendering surface and device space.</param>
        /// <param name="width">Width of new rendering surface.</param>
        /// <param name="height">Height of new rendering surface.</param>
        /// <param name="copyData">Indicates whether to copy current rendering surface data to new rendering surface.</param>
        /// <returns></returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
		public override PdfRenderingSurface CreateCompatibleSurface(int x, int y, int width, int height, bool copyData)
		{
			// The new surface keeps this surface's channel count, so rows can be copied byte for
			// byte.
			NChannelRenderingSurface newRenderingSurface = new NChannelRenderingSurface(x, y, width, height, this.channelCount);

			if (copyData)
			{
				// The source position is the requested device origin minus this surface's own
				// origin. With this.x=10, x=12 and 3 channels, each row starts 6 bytes in. The
				// copied rectangle must lie inside this surface, or Array.Copy throws.
				for (int i = 0; i < height; ++i)
				{
					Array.Copy(this._bitmap, (((y - this.y) + i) * this.width + (x - this.x)) * this.channelCount, newRenderingSurface._bitmap, i * width * this.channelCount, width * this.channelCount);
				}
			}

			return newRenderingSurface;
		}

        /// <summary>
        /// Fills the rendering surface with the given color.
        /// </summary>
        /// <param name="color">Color to fill the rendering surface with.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
		public override void Clear(int color)
		{
			// Every byte, whatever its channel, gets the low byte of color. Higher bits are
			// dropped.
			for (int i = 0; i < _bitmap.Length; i += 1)
			{
				this._bitmap[i] = (byte)color;
			}
		}

        /// <summary>
        /// Gets rendering surface pixel color.
        /// </summary>
        /// <param name="x">The horizontal position of the pixel.</param>
        /// <param name="y">The vertical position of the pixel.</param>
        /// <param name="color">The buffer to receive the pixel data.</param>
        /// <param name="colorOffset">Offset position in the buffer.</param>
        /// <returns></returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
		public override int GetPixel(int x, int y, byte[] color, int colorOffset)
		{
			// Pixels are stored contiguously in rows. Pixel (2,1) on a 10-wide, 3-channel surface
			// starts at byte (1*10+2)*3 = 36.
			int offset = ((y * width) + x) * this.channelCount;
			Array.Copy(this._bitmap, offset, color, colorOffset, this.channelCount);
			// Tells the caller how many bytes were written into color.
			return this.channelCount;
		}

        /// <summary>
        /// Sets rendering surface pixel color.
        /// </summary>
        /// <param name="x">The horizontal position of the pixel.</param>
        /// <param name="y">The vertical position of the pixel.</param>
        /// <param name="color">The buffer of color data.</param>
        /// <param name="colorOffset">Offset position in the buffer.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
		public override void SetPixel(int x, int y, byte[] color, int colorOffset)
		{
			int offset = ((y * width) + x) * this.channelCount;
			Array.Copy(color, colorOffset, this._bitmap, offset, this.channelCount);
		}

        /// <summary>
        /// Gets pixel colors of horizontal line on rendering surface.
        /// </summary>
        /// <param name="x">The horizontal position of start of the line.</param>
        /// <param name="y">The vertical position of the line.</param>
        /// <param name="width">The length of the line, in pixels.</param>
        /// <param name="span">The buffer to receive the pixel data.</param>
        /// <param name="spanOffset">Offset position in the buffer.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
		public override void GetSpan(int x, int y, int width, byte[] span, int spanOffset)
		{
			// The width parameter is the span length. The row stride comes from this.width.
			int offset = ((y * this.width) + x) * this.channelCount;
			Array.Copy(this._bitmap, offset, span, spanOffset, width * this.channelCount);
		}

        /// <summary>
        /// Sets pixel colors of horizontal line on rendering surface.
        /// </summary>
        /// <param name="x">The horizontal position of start of the line.</param>
        /// <param name="y">The vertical position of the line.</param>
        /// <param name="width">The length of the line, in pixels.</param>
        /// <param name="span">The buffer of color data.</param>
        /// <param name="spanOffset">Offset position in the buffer.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
		public override void SetSpan(int x, int y, int width, byte[] span, int spanOffset)
		{
			int offset = ((y * this.width) + x) * this.channelCount;
			Array.Copy(span, spanOffset, this._bitmap, offset, width * this.channelCount);
		}

        /// <summary>
        /// Writes the buffer exactly as stored, with no reordering of channels.
        /// </summary>
        internal override void WriteTo(Stream stream)
        {
            stream.Write(_bitmap, 0, _bitmap.Length);
        }

        /// <summary>
        /// True when a width x height image fits into the existing buffer, so the buffer can be
        /// reused.
        /// </summary>
        internal override bool CanHoldSize(int width, int height)
        {
            return (width * height * channelCount) <= _bitmap.Length;
        }
    }
}

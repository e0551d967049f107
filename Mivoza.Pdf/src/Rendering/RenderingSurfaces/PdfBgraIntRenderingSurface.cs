namespace Mivoza.Pdf.Rendering.RenderingSurfaces
{
    using System;
    using System.ComponentModel;
    using Graphics;
    using Mivoza.Pdf.Render.Pcl;

    /// <summary>
    /// Represents BGRA rendering surface with int per pixel.
    /// </summary>
    public class PdfBgraIntRenderingSurface : PdfRenderingSurface, ActionInfo
	{
        /// <summary>
        /// One int per pixel, packed as B&lt;&lt;24 | G&lt;&lt;16 | R&lt;&lt;8 | A.
        /// </summary>
        int[] _bitmap;

        /// <summary>
        /// Creates instance of BgraIntRenderingSurface.
        /// </summary>
        /// <param name="width">Width of the rendering surface, in pixels.</param>
        /// <param name="height">Height of the rendering surface, in pixels.</param>
        public PdfBgraIntRenderingSurface(int width, int height)
            : this(0, 0, width, height)
        {
        }

        /// <summary>
        /// Creates instance of BgraIntRenderingSurface.
        /// </summary>
        public PdfBgraIntRenderingSurface()
            : base()
        {
            AttachView(0, 0, 0, 0);
        }

        /// <summary>
        /// Creates instance of BgraIntRenderingSurface.
        /// </summary>
        /// <param name="x">Horizontal offset between top left rendering surface corner and device space.</param>
        /// <param name="y">Vertical offset between top left rendering surface corner and device space.</param>
        /// <param name="width">Width of the rendering surface, in pixels.</param>
        /// <param name="height">Height of the rendering surface, in pixels.</param>
        internal PdfBgraIntRenderingSurface(int x, int y, int width, int height)
        {
            AttachView(x, y, width, height);
        }

        /// <summary>
        /// Wraps a caller's array without copying it. When image is null, a new array is allocated.
        /// </summary>
        internal PdfBgraIntRenderingSurface(int[] image, int x, int y, int width, int height)
        {
            ConnectAction(image, x, y, width, height);
        }

        /// <summary>
        /// Gets rendering surface bitmap.
        /// </summary>
        public int[] Bitmap
        {
            get
            {
                return this._bitmap;
            }
        }

        /// <summary>
        /// Always allocates a new array by passing null to ConnectAction.
        /// </summary>
        internal override void AttachView(int x, int y, int width, int height)
        {
            ConnectAction(null, x, y, width, height);
        }

        internal void ConnectAction(int[] bitmap, int x, int y, int width, int height)
        {
            this.hasAlphaChannel = true;
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
            this._bitmap = bitmap;
            if (bitmap == null)
            {
                this._bitmap = new int[width * height];
            }

            this.channelCount = 4;
            this.colorSpace = new PdfRgbColorSpace();
            type = PdfRenderingSurfaceType.BgraInt;
        }

        internal override PdfRenderingSurface CreateInstance()
        {
            // The result shares this surface's int array.
            PdfBgraIntRenderingSurface bitmap = new PdfBgraIntRenderingSurface(0, 0);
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
            var newRenderingSurface = new PdfBgraIntRenderingSurface(x, y, width, height);

            if (copyData)
            {
                for (int i = 0; i < height; ++i)
                {
                    // Indices count whole pixels. Each row copies width ints.
                    Array.Copy(this._bitmap, ((y - this.y) + i) * this.width + (x - this.x), newRenderingSurface._bitmap, i * width, width);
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
            // color is read as 0xAARRGGBB and packed as B<<24 | G<<16 | R<<8 | A.
            int pixel = ((color & 0xff) << 24) | (((color >> 8) & 0xff) << 16) | (((color >> 16) & 0xff) << 8) | ((color >> 24) & 0xff);
            for (int i = 0; i < _bitmap.Length; i += 1)
            {
                this._bitmap[i] = pixel;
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
            // For the packed value 0x30201080, the output bytes are R=0x10, G=0x20, B=0x30 and
            // A=0x80.
            int pixel = this._bitmap[(y * this.width) + x];
            color[colorOffset] = (byte) ((pixel >> 8) & 0xff);
            color[colorOffset + 1] = (byte) ((pixel >> 16) & 0xff);
            color[colorOffset + 2] = (byte) ((pixel >> 24) & 0xff);
            color[colorOffset + 3] = (byte) (pixel & 0xff);
            return channelCount;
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
            // Packs R, G, B, A input as B<<24 | G<<16 | R<<8 | A. When B is 128 or more, the
            // result is negative. Only the bits matter.
            int pixel = (color[colorOffset + 2] << 24) + (color[colorOffset + 1] << 16) + (color[colorOffset] << 8) + color[colorOffset + 3];
            this._bitmap[(y * this.width) + x] = pixel;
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
            // Each pixel goes through GetPixel, advancing 4 output bytes per pixel.
            for (int i = 0; i < width; ++i)
            {
                GetPixel(x + i, y, span, spanOffset);
                spanOffset += 4;
            }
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
            int i = 0;
            while (width-- > 0)
            {
                SetPixel(x + i, y, span, spanOffset + i * 4);
                i++;
            }
        }

        internal override void WriteTo(System.IO.Stream stream)
        {
            // Works in passes of up to 8192 pixels, which fill the 32768-byte buffer. The last
            // pass takes the remainder, and an empty bitmap writes nothing.
            int count = Math.Min(8192, _bitmap.Length);
            int pixelCount = _bitmap.Length;
            int position = 0;
            int index = 0;
            byte[] buffer = new byte[32768];

            while (pixelCount > 0)
            {
                index = 0;
                for (int i = 0; i < count; ++i)
                {
                    buffer[4 * index] = (byte)((_bitmap[position] >> 8) & 0xff);
                    buffer[4 * index + 1] = (byte)((_bitmap[position] >> 16) & 0xff);
                    buffer[4 * index + 2] = (byte)((_bitmap[position] >> 24) & 0xff);
                    buffer[4 * index + 3] = (byte)(_bitmap[position] & 0xff);
                    ++position;
                    ++index;
                }

                stream.Write(buffer, 0, index * 4);
                pixelCount -= count;
                count = Math.Min(8192, pixelCount);
            }
        }
        
        internal override ActivityStream AttachDevice()
        {
            return new ActivityService(this);
        }

        internal override SolutionLayout DisableCommand()
        {
            return new ActivityService(this);
        }

        internal override bool CanHoldSize(int width, int height)
        {
            // The limit is counted in pixels, one int each.
            return (width * height) <= _bitmap.Length;
        }
    }
}

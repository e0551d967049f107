namespace Mivoza.Pdf.Rendering.RenderingSurfaces
{
    using System;
    using System.ComponentModel;
    using Graphics;
    using Mivoza.Pdf.Render.Pcl;

    /// <summary>
    /// Represents BGRA rendering surface with byte per channel.
    /// </summary>
    public class PdfBgraByteRenderingSurface : PdfRenderingSurface, PackageManager
	{
        /// <summary>
        /// Stored as four bytes per pixel in the order B, G, R, A.
        /// </summary>
        byte[] _bitmap;

        /// <summary>
        /// Creates instance of BgaByteRenderingSurface.
        /// </summary>
        /// <param name="width">Width of the rendering surface, in pixels.</param>
        /// <param name="height">Height of the rendering surface, in pixels.</param>
        public PdfBgraByteRenderingSurface(int width, int height)
            : this(0, 0, width, height)
        {
        }

        /// <summary>
        /// Creates instance of BgaByteRenderingSurface.
        /// </summary>
        public PdfBgraByteRenderingSurface()
            : base()
        {
            AttachView(0, 0, 0, 0);
        }

        /// <summary>
        /// Creates instance of BgaByteRenderingSurface.
        /// </summary>
        /// <param name="x">Horizontal offset between top left rendering surface corner and device space.</param>
        /// <param name="y">Vertical offset between top left rendering surface corner and device space.</param>
        /// <param name="width">Width of the rendering surface, in pixels.</param>
        /// <param name="height">Height of the rendering surface, in pixels.</param>
        internal PdfBgraByteRenderingSurface(int x, int y, int width, int height)
        {
            this.AttachView(x, y, width, height);
        }

        /// <summary>
        /// Gets rendering surface bitmap.
        /// </summary>
        public byte[] Bitmap
        {
            get { return _bitmap; }
        }

        /// <summary>
        /// Replaces the buffer with a new, zeroed one of width*height*4 bytes. Any earlier pixel
        /// data is discarded.
        /// </summary>
        internal override void AttachView(int x, int y, int width, int height)
        {
            this.hasAlphaChannel = true;
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
            _bitmap = new byte[width * height * 4];
            this.channelCount = 4;
            this.colorSpace = new PdfRgbColorSpace();
            type = PdfRenderingSurfaceType.BgraByte;
        }

        internal override PdfRenderingSurface CreateInstance()
        {
            // The result shares this surface's byte array.
            PdfBgraByteRenderingSurface bitmap = new PdfBgraByteRenderingSurface(0, 0);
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
        /// <returns>New instance of BgraByteRenderingSurface.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override PdfRenderingSurface CreateCompatibleSurface(int x, int y, int width, int height, bool copyData)
        {
            PdfBgraByteRenderingSurface newRenderingSurface = new PdfBgraByteRenderingSurface(x, y, width, height);

            if (copyData)
            {
                for (int i = 0; i < height; ++i)
                {
                    // Same 4-byte layout on both sides, so rows are copied raw. The rectangle must
                    // lie inside this surface.
                    Array.Copy(this._bitmap, (((y - this.y) + i) * this.width + (x - this.x)) * 4, newRenderingSurface._bitmap, i * width * 4, width * 4);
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
            // color is read as 0xAARRGGBB. The four bytes are written in the order b, g, r, a at
            // each pixel.
            byte a = (byte)((color >> 24) & 0xff);
            byte r = (byte)((color >> 16) & 0xff);
            byte g = (byte)((color >> 8) & 0xff);
            byte b = (byte)(color & 0xff);

            for (int i = 0; i < _bitmap.Length; i += 4)
            {
                this._bitmap[i] = b;
                this._bitmap[i + 1] = g;
                this._bitmap[i + 2] = r;
                this._bitmap[i + 3] = a;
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
            // Storage is B, G, R, A and callers use R, G, B, A, so the first and third bytes are
            // swapped and alpha stays last.
            int pixel = 4 * ((y * this.width) + x);
            color[colorOffset] = this._bitmap[pixel + 2];
            color[colorOffset + 1] = this._bitmap[pixel + 1];
            color[colorOffset + 2] = this._bitmap[pixel];
            color[colorOffset + 3] = this._bitmap[pixel + 3];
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
            // Reverses the swap done in GetPixel: R goes to byte 2 and B goes to byte 0.
            int pixel = 4 * ((y * this.width) + x);
            this._bitmap[pixel] = color[colorOffset + 2];
            this._bitmap[pixel + 1] = color[colorOffset + 1];
            this._bitmap[pixel + 2] = color[colorOffset];
            this._bitmap[pixel + 3] = color[colorOffset + 3];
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
            // The span receives R, G, B, A, 4 bytes per pixel.
            int offset = 4 * ((y * this.width) + x);
            for (int i = 0; i < width; ++i)
            {
                span[spanOffset] = this._bitmap[offset + 2];
                span[spanOffset + 1] = this._bitmap[offset + 1];
                span[spanOffset + 2] = this._bitmap[offset];
                span[spanOffset + 3] = this._bitmap[offset + 3];
                spanOffset += 4;
                offset += 4;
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
            // Writes width pixels, converting R, G, B, A input to B, G, R, A storage.
            int offset = 4 * ((y * this.width) + x);
            while (width-- > 0)
            {
                this._bitmap[offset] = span[spanOffset + 2];
                this._bitmap[offset + 1] = span[spanOffset + 1];
                this._bitmap[offset + 2] = span[spanOffset];
                this._bitmap[offset + 3] = span[spanOffset + 3];
                spanOffset += 4;
                offset += 4;
            }
        }

        /// <summary>
        /// Writes row by row in R, G, B, A order through one reused width*4 buffer.
        /// </summary>
        internal override void WriteTo(System.IO.Stream target)
        {
            int offset = 0;
            byte[] buffer = new byte[4 * this.width];

            for (int i = 0; i < height; ++i)
            {
                offset = 4 * i * width;

                for (int j = 0; j < width; ++j)
                {
                    buffer[4 * j] = this._bitmap[offset + 2];
                    buffer[4 * j + 1] = this._bitmap[offset + 1];
                    buffer[4 * j + 2] = this._bitmap[offset];
                    buffer[4 * j + 3] = this._bitmap[offset + 3];
                    offset += 4;
                }

                target.Write(buffer, 0, buffer.Length);
            }
        }
        
        internal override ActivityStream AttachDevice()
        {
            return new FormInvoker(this);
        }

        internal override SolutionLayout DisableCommand()
        {
            return new FormInvoker(this);
        }

        /// <summary>
        /// Four bytes per pixel, so width*height*4 must fit in the existing buffer.
        /// </summary>
        internal override bool CanHoldSize(int width, int height)
        {
            return (width * height * 4) <= _bitmap.Length;
        }
	}
}

namespace Mivoza.Pdf.Rendering.RenderingSurfaces
{
    using System;
    using System.ComponentModel;
    using Graphics;
    using Mivoza.Pdf.Render.Pcl;

    /// <summary>
    /// Represents ARGB rendering surface with byte per channel.
    /// </summary>
    public class PdfArgbByteRenderingSurface : PdfRenderingSurface, PackageManager
	{
        /// <summary>
        /// Stored as four bytes per pixel in the order A, R, G, B.
        /// </summary>
        byte[] _bitmap;

        /// <summary>
        /// Creates instance of ArgbRenderingSurface.
        /// </summary>
        /// <param name="width">Width of the rendering surface, in pixels.</param>
        /// <param name="height">Height of the rendering surface, in pixels.</param>
        public PdfArgbByteRenderingSurface(int width, int height)
            : this(0, 0, width, height)
        {
        }

        /// <summary>
        /// Creates instance of ArgbRenderingSurface.
        /// </summary>
        public PdfArgbByteRenderingSurface()
            : base()
        {
            // Even the parameterless constructor allocates an empty buffer and sets the type, so
            // the surface is never left uninitialised.
            AttachView(0, 0, 0, 0);
        }

        /// <summary>
        /// Creates instance of ArgbRenderingSurface.
        /// </summary>
        /// <param name="x">Horizontal offset between top left rendering surface corner and device space.</param>
        /// <param name="y">Vertical offset between top left rendering surface corner and device space.</param>
        /// <param name="width">Width of the rendering surface, in pixels.</param>
        /// <param name="height">Height of the rendering surface, in pixels.</param>
        internal PdfArgbByteRenderingSurface(int x, int y, int width, int height)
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
        /// Sets the geometry and replaces the buffer with a new, zeroed one. Any earlier pixel data
        /// is discarded.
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
            type = PdfRenderingSurfaceType.ArgbByte;
        }

        internal override PdfRenderingSurface CreateInstance()
        {
            // The result shares this surface's byte array. Writes through either surface are seen
            // by both.
            PdfArgbByteRenderingSurface bitmap = new PdfArgbByteRenderingSurface(0, 0);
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
            PdfArgbByteRenderingSurface newRenderingSurface = new PdfArgbByteRenderingSurface(x, y, width, height);

            if (copyData)
            {
                for (int i = 0; i < height; ++i)
                {
                    // Both layouts use 4 bytes per pixel, so rows are copied raw. With this.x=0,
                    // x=5 and this.width=100, row i starts at ((y - this.y + i)*100 + 5)*4.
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
            // color is packed as 0xAARRGGBB. For 0x80FF0000, a=0x80, r=0xFF, g=0 and b=0.
            byte a = (byte)((color >> 24) & 0xff);
            byte r = (byte)((color >> 16) & 0xff);
            byte g = (byte)((color >> 8) & 0xff);
            byte b = (byte)(color & 0xff);

            for (int i = 0; i < _bitmap.Length; i += 4)
            {
                this._bitmap[i] = a;
                this._bitmap[i + 1] = r;
                this._bitmap[i + 2] = g;
                this._bitmap[i + 3] = b;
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
            // Callers exchange pixels in R, G, B, A order, while storage is A, R, G, B. Each byte
            // is rotated by one place.
            int pixel = 4 * ((y * width) + x);
            color[colorOffset] = this._bitmap[pixel + 1];
            color[colorOffset + 1] = this._bitmap[pixel + 2];
            color[colorOffset + 2] = this._bitmap[pixel + 3];
            color[colorOffset + 3] = this._bitmap[pixel];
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
            // Takes R, G, B, A from the caller and stores them as A, R, G, B.
            int pixel = 4 * ((y * width) + x);
            this._bitmap[pixel] = color[colorOffset + 3];
            this._bitmap[pixel + 1] = color[colorOffset];
            this._bitmap[pixel + 2] = color[colorOffset + 1];
            this._bitmap[pixel + 3] = color[colorOffset + 2];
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
            // The output span is R, G, B, A per pixel, 4 bytes each. It must hold width*4 bytes
            // from spanOffset onward.
            int offset = 4 * ((y * this.width) + x);
            for (int i = 0; i < width; ++i)
            {
                span[spanOffset] = this._bitmap[offset + 1];
                span[spanOffset + 1] = this._bitmap[offset + 2];
                span[spanOffset + 2] = this._bitmap[offset + 3];
                span[spanOffset + 3] = this._bitmap[offset];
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
            // Steps through storage and span at 4 bytes per pixel, rotating alpha to the front.
            int offset = 4 * ((y * this.width) + x);
            while (width-- > 0)
            {
                this._bitmap[offset] = span[spanOffset + 3];
                this._bitmap[offset + 1] = span[spanOffset];
                this._bitmap[offset + 2] = span[spanOffset + 1];
                this._bitmap[offset + 3] = span[spanOffset + 2];
                spanOffset += 4;
                offset += 4;
            }
        }

        /// <summary>
        /// Writes one row at a time in R, G, B, A order through a single reused row buffer of
        /// width*4 bytes.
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
                    buffer[4 * j] = this._bitmap[offset + 1];
                    buffer[4 * j + 1] = this._bitmap[offset + 2];
                    buffer[4 * j + 2] = this._bitmap[offset + 3];
                    buffer[4 * j + 3] = this._bitmap[offset];
                    offset += 4;
                }

                target.Write(buffer, 0, buffer.Length);
            }
        }
        
        internal override ActivityStream AttachDevice()
        {
            return new MenuResolver(this);
        }

        internal override SolutionLayout DisableCommand()
        {
            return new MenuResolver(this);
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

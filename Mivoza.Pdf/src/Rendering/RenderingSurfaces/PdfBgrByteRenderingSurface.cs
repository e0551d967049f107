namespace Mivoza.Pdf.Rendering.RenderingSurfaces
{
    using System.ComponentModel;
    using Graphics;
    using Mivoza.Pdf.Render.Pcl;

    /// <summary>
    /// Represents BGR rendering surface with byte per channel.
    /// </summary>
    public class PdfBgrByteRenderingSurface : PdfRenderingSurface, PackageManager
	{
        /// <summary>
        /// Stored as three bytes per pixel in the order B, G, R, with no alpha.
        /// </summary>
        byte[] _bitmap;

        /// <summary>
        /// Creates instance of BgrByteRenderingSurface.
        /// </summary>
        /// <param name="width">Width of the rendering surface, in pixels.</param>
        /// <param name="height">Height of the rendering surface, in pixels.</param>
        public PdfBgrByteRenderingSurface(int width, int height)
            : this(0, 0, width, height)
        {
            hasAlphaChannel = false;
        }

        /// <summary>
        /// Creates instance of BgrByteRenderingSurface.
        /// </summary>
        public PdfBgrByteRenderingSurface()
            : base()
        {
            AttachView(0, 0, 0, 0);
        }

        /// <summary>
        /// Creates instance of BgrByteRenderingSurface.
        /// </summary>
        /// <param name="x">Horizontal offset between top left rendering surface corner and device space.</param>
        /// <param name="y">Vertical offset between top left rendering surface corner and device space.</param>
        /// <param name="width">Width of the rendering surface, in pixels.</param>
        /// <param name="height">Height of the rendering surface, in pixels.</param>
        internal PdfBgrByteRenderingSurface(int x, int y, int width, int height)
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

        internal override void AttachView(int x, int y, int width, int height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
            // Three bytes per pixel, while channelCount below reports 4. Exchanged pixels carry a
            // fourth alpha byte.
            _bitmap = new byte[width * height * 3];
            this.channelCount = 4;
            this.colorSpace = new PdfRgbColorSpace();
            type = PdfRenderingSurfaceType.BgrByte;
        }

        internal override PdfRenderingSurface CreateInstance()
        {
            // The result shares this surface's byte array.
            PdfBgrByteRenderingSurface bitmap = new PdfBgrByteRenderingSurface(0, 0);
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
            // Returns a four-byte BGRA surface, not a BGR one. Rows are therefore converted
            // through GetSpan and SetSpan rather than copied raw.
            PdfBgraByteRenderingSurface newRenderingSurface = new PdfBgraByteRenderingSurface(x, y, width, height);

            if (copyData)
            {
                // Holds one row in the R, G, B, A exchange form at 4 bytes per pixel, and is
                // reused for every row.
                byte[] span = new byte[width * 4];
                for (int i = 0; i < height; ++i)
                {
                    this.GetSpan(x - this.x, (y - this.y) + i, width, span, 0);
                    newRenderingSurface.SetSpan(0, i, width, span, 0);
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
            // The alpha byte of color is ignored, because there is no alpha to store.
            byte r = (byte)((color >> 16) & 0xff);
            byte g = (byte)((color >> 8) & 0xff);
            byte b = (byte)(color & 0xff);

            // Writes the bytes in the order b, g, r for each 3-byte pixel.
            for (int i = 0; i < _bitmap.Length; i += 3)
            {
                this._bitmap[i] = b;
                this._bitmap[i + 1] = g;
                this._bitmap[i + 2] = r;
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
            // With 3 bytes per pixel, pixel (2,1) on a 10-wide surface starts at byte 36. Alpha is
            // reported as 255.
            int pixel = 3 * ((y * this.width) + x);
            color[colorOffset] = this._bitmap[pixel + 2];
            color[colorOffset + 1] = this._bitmap[pixel + 1];
            color[colorOffset + 2] = this._bitmap[pixel];
            color[colorOffset + 3] = 255;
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
            // The input alpha at colorOffset+3 is dropped.
            int pixel = 3 * ((y * this.width) + x);
            this._bitmap[pixel] = color[colorOffset + 2];
            this._bitmap[pixel + 1] = color[colorOffset + 1];
            this._bitmap[pixel + 2] = color[colorOffset];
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
            // Reads 3 bytes per pixel but writes 4 into the span, filling alpha with 255.
            int offset = 3 * ((y * this.width) + x);
            for (int i = 0; i < width; ++i)
            {
                span[spanOffset] = this._bitmap[offset + 2];
                span[spanOffset + 1] = this._bitmap[offset + 1];
                span[spanOffset + 2] = this._bitmap[offset];
                span[spanOffset + 3] = 255;
                spanOffset += 4;
                offset += 3;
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
            // The span advances by 4 and storage by 3, so each input alpha byte is skipped.
            int offset = 3 * ((y * this.width) + x);
            while (width-- > 0)
            {
                this._bitmap[offset] = span[spanOffset + 2];
                this._bitmap[offset + 1] = span[spanOffset + 1];
                this._bitmap[offset + 2] = span[spanOffset];
                spanOffset += 4;
                offset += 3;
            }
        }

        internal override void WriteTo(System.IO.Stream target)
        {
            // Writes the stored B, G, R bytes unchanged, covering width*height*3 bytes.
            target.Write(_bitmap, 0, this.width * this.height * 3);
        }
        
        internal override ActivityStream AttachDevice()
        {
            return new BookmarkCollection(this);
        }

        internal override SolutionLayout DisableCommand()
        {
            return new SelectionResolver(this);
        }

        /// <summary>
        /// Three bytes per pixel, so width*height*3 must fit in the existing buffer.
        /// </summary>
        internal override bool CanHoldSize(int width, int height)
        {
            return (width * height * 3) <= _bitmap.Length;
        }
	}
}

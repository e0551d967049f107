namespace Mivoza.Pdf.Rendering.RenderingSurfaces
{
    using System;
    using System.ComponentModel;
    using Graphics;
    using Mivoza.Pdf.Render.Pcl;

    /// <summary>
    /// Represents ARGB rendering surface with int per pixel.
    /// </summary>
    public class PdfArgbIntRenderingSurface : PdfRenderingSurface, ActionInfo
    {
        /// <summary>
        /// One int per pixel, packed as 0xAARRGGBB.
        /// </summary>
        int[] _bitmap;

        /// <summary>
        /// Creates instance of ArgbRenderingSurface.
        /// </summary>
        /// <param name="width">Width of the rendering surface, in pixels.</param>
        /// <param name="height">Height of the rendering surface, in pixels.</param>
        public PdfArgbIntRenderingSurface(int width, int height)
            : this(0, 0, width, height)
        {
        }

        /// <summary>
        /// Creates instance of ArgbRenderingSurface.
        /// </summary>
        public PdfArgbIntRenderingSurface()
            : base()
        {
            AttachView(0, 0, 0, 0);
        }

        /// <summary>
        /// Creates instance of ArgbRenderingSurface.
        /// </summary>
        /// <param name="x">Horizontal offset between top left rendering surface corner and device space.</param>
        /// <param name="y">Vertical offset between top left rendering surface corner and device space.</param>
        /// <param name="width">Width of the rendering surface, in pixels.</param>
        /// <param name="height">Height of the rendering surface, in pixels.</param>
        internal PdfArgbIntRenderingSurface(int x, int y, int width, int height)
        {
            this.AttachView(x, y, width, height);
        }

        /// <summary>
        /// Wraps a caller's array without copying it. When image is null, a new width*height array
        /// is allocated instead.
        /// </summary>
        internal PdfArgbIntRenderingSurface(int[] image, int x, int y, int width, int height)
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

        internal override void AttachView(int x, int y, int width, int height)
        {
            this.hasAlphaChannel = true;
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
            this._bitmap = new int[width * height];
            this.channelCount = 4;
            this.colorSpace = new PdfRgbColorSpace();
            type = PdfRenderingSurfaceType.ArgbInt;
        }

        /// <summary>
        /// A non-null bitmap is used as given, so the caller and this surface share the pixels. Its
        /// length is not checked against width*height.
        /// </summary>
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
            type = PdfRenderingSurfaceType.ArgbInt;
        }

        internal override PdfRenderingSurface CreateInstance()
        {
            // The result shares this surface's int array.
            PdfArgbIntRenderingSurface bitmap = new PdfArgbIntRenderingSurface(0, 0);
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
            PdfArgbIntRenderingSurface newRenderingSurface = new PdfArgbIntRenderingSurface(x, y, width, height);

            if (copyData)
            {
                for (int i = 0; i < height; ++i)
                {
                    // Indices count whole pixels, not bytes. With this.width=100, row 0 at x
                    // offset 5 starts at index 5.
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
            // Each int is already a full packed pixel, so color is stored unchanged.
            for (int i = 0; i < _bitmap.Length; i += 1)
            {
                this._bitmap[i] = color;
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
            // Unpacks 0xAARRGGBB into R, G, B, A bytes. For 0x80102030, the output is 0x10, 0x20,
            // 0x30, 0x80.
            int pixel = this._bitmap[(y * this.width) + x];
            color[colorOffset] = (byte)((pixel >> 16) & 0xff);
            color[colorOffset + 1] = (byte)((pixel >> 8) & 0xff);
            color[colorOffset + 2] = (byte)(pixel & 0xff);
            color[colorOffset + 3] = (byte)((pixel >> 24) & 0xff);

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
            // Packs R, G, B, A input as A<<24 | R<<16 | G<<8 | B. When alpha is 128 or more, the
            // resulting int is negative. This is harmless because only the bits are kept.
            int pixel = (color[colorOffset + 3] << 24) + (color[colorOffset] << 16) + (color[colorOffset + 1] << 8) + color[colorOffset + 2];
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
            // Each pixel gets 4 bytes of span, laid out as R, G, B, A.
            for (int i = 0; i < width; ++i)
            {
                int pixel = this._bitmap[(y * this.width) + x + i];
                span[spanOffset] = (byte)((pixel >> 16) & 0xff);
                span[spanOffset + 1] = (byte)((pixel >> 8) & 0xff);
                span[spanOffset + 2] = (byte)(pixel & 0xff);
                span[spanOffset + 3] = (byte)((pixel >> 24) & 0xff);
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
            // Routes each pixel through SetPixel, so the packing rules stay in one place.
            int i = 0;
            while (width-- > 0)
            {
                SetPixel(x + i, y, span, spanOffset + i * 4);
                i++;
            }
        }

        internal override void WriteTo(System.IO.Stream stream)
        {
            // Converts at most 8192 pixels per pass. At 4 bytes each, that exactly fills the
            // 32768-byte buffer.
            int count = Math.Min(8192, _bitmap.Length);
            int pixelCount = _bitmap.Length;
            int position = 0;
            int index = 0;
            byte[] buffer = new byte[32768];

            // The final pass handles the remainder. For 20000 pixels, the passes are 8192, 8192
            // and 3616. An empty bitmap writes nothing.
            while (pixelCount > 0)
            {
                index = 0;
                for (int i = 0; i < count; ++i)
                {
                    buffer[4 * index] = (byte)((_bitmap[position] >> 16) & 0xff);
                    buffer[4 * index + 1] = (byte)((_bitmap[position] >> 8) & 0xff);
                    buffer[4 * index + 2] = (byte)(_bitmap[position] & 0xff);
                    buffer[4 * index + 3] = (byte)((_bitmap[position] >> 24) & 0xff);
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
            return new StubSite(this);
        }

        internal override SolutionLayout DisableCommand()
        {
            return new StubSite(this);
        }

        internal override bool CanHoldSize(int width, int height)
        {
            // The limit is counted in pixels, since one int holds a whole pixel.
            return (width * height) <= _bitmap.Length;
        }
    }
}

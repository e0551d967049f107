using System.Collections.Generic;

using Mivoza.Pdf.Content;
using Mivoza.Pdf.Rendering.Core.PixelProviders;

namespace Mivoza.Pdf.Render.Pcl
{
    // pixel provider for DeviceN, Indexed images
    internal class MenuSet : PixelProvider
    {
        private Dictionary<byte, int> pixelCache;
        private double[] colorComponents;

        // constructor
        internal MenuSet(PdfVisualImage image)
            : base(image)
        {
            this.pixelCache = new Dictionary<byte, int>();
            // This one-element buffer is reused by every SearchControl call rather than allocated
            // for each pixel.
            this.colorComponents = new double[1];
        }

        // search pixel

        internal override void SearchControl(int x, int y, byte[] pixel, int offset)
        {
            // pixel start position
            int imagePosition = y * this.image.Width + x;

            // set new image stream position
            this.image.ImageStream.Position = imagePosition;

            // read one pixel
            byte colorComponent = (byte)this.image.ImageStream.ReadByte();

            // The raw byte is brought into 0..1 before the colour space converts it. For example,
            // 128 becomes about 0.502.
            this.colorComponents[0] = colorComponent / 255.0;

            // Writes three RGB bytes at offset. No chroma key applies here, so alpha is always
            // 255.
            this.image.ColorSpace.ConvertToRgb(this.colorComponents, 0, pixel, offset);

            // set alpha channel value
            pixel[offset + 3] = 255;
        }

        // show all image in outline
        internal override void ShowStream(int x, int y, int width, byte[] outline, int outlineWidth)
        {
            // image line array
            byte[] imageLine = new byte[width];

            // calculate start position of a line in stream
            int imagePosition = y * this.image.Width + x;

            // set position in image stream of a line start position
            this.image.ImageStream.Position = imagePosition;

            // read one image line from a stream
            int bytesRead = this.image.ImageStream.Read(imageLine, 0, imageLine.Length);

            // Unlike SearchControl, this writes 2 bytes per pixel: the raw component with no
            // colour-space conversion, then an opaque 255.
            for (int i = 0; i < width; ++i)
            {
                outline[outlineWidth] = imageLine[i];
                outline[outlineWidth + 1] = 255;

                // Here outlineWidth is a running byte offset into outline, advanced by 2 for each
                // pixel.
                outlineWidth += 2;
            }
        }
    }
}

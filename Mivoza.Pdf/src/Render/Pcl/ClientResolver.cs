using Mivoza.Pdf.Content;
using Mivoza.Pdf.Rendering.Core.PixelProviders;

namespace Mivoza.Pdf.Render.Pcl
{
    // pixel provider for RGB images
    internal class ClientResolver : PixelProvider
    {
        // constructor
        internal ClientResolver(PdfVisualImage image)
            : base(image)
        {
        }

        // search pixel
        internal override void SearchControl(int x, int y, byte[] pixel, int offset)
        {
            // pixel start position
            int imagePosition = (y * image.Width + x) * 3;

            // set new image stream position
            this.image.ImageStream.Position = imagePosition;

            // read one pixel
            int bytesRead = this.image.ImageStream.Read(pixel, offset, 3);

            // process chroma key mask
            byte alphaChannelValue = byte.MaxValue;

            int[] chromaKeyMask = this.image.ChromaKeyMask;

            // skip masked pixels
            if (chromaKeyMask != null && chromaKeyMask.Length >= 6)
            {
                // The range test is inclusive on both ends, so the pair 0..255 matches every value
                // of that component.
                if (pixel[offset] >= chromaKeyMask[0] && pixel[offset] <= chromaKeyMask[1] &&
                    pixel[offset + 1] >= chromaKeyMask[2] && pixel[offset + 1] <= chromaKeyMask[3] &&
                    pixel[offset + 2] >= chromaKeyMask[4] && pixel[offset + 2] <= chromaKeyMask[5])
                {
                    // Only an alpha of 0 marks a keyed pixel; every other pixel stays fully
                    // opaque.
                    alphaChannelValue = 0;
                }
            }

            // set alpha channel value
            pixel[offset + 3] = alphaChannelValue;
        }

        // show all image in outline
        internal override void ShowStream(int x, int y, int width, byte[] outline, int outlineWidth)
        {
            // image line array
            byte[] imageLine = new byte[3 * width];

            // 8 bits per component
            if (this.image.BitsPerComponent == 8)
            {
                // calculate start position of a line in stream
                int imagePosition = (y * this.image.Width + x) * 3;

                // set position in image stream of a line start position
                this.image.ImageStream.Position = imagePosition;

                // read one image line from a stream
                int bytesRead = this.image.ImageStream.Read(imageLine, 0, 3 * width);
            }
            // 4 bits per component
            else if (this.image.BitsPerComponent == 4)
            {
                // calculate bytes in image line
                int linePosition = ((this.image.Width * 3 * this.image.BitsPerComponent) + 7) / 8;

                // calculate begin position of first image pixel in a line
                int imagePosition = x * 3 / 2;

                // set position in image stream of a line start position
                this.image.ImageStream.Position = y * linePosition + imagePosition;

                // read pixel from stream
                bool readHigher = true;
                int currentByte = 0;
                int offset = 0;
                int imageLineOffset = 0;

                // An odd x starts in the low nibble of its first byte. For x = 1, nibble index 3
                // is read from byte 3/2 = 1, whose high nibble belongs to pixel 0. Starting at -1
                // reads that high nibble but drops it. Rows are padded to whole bytes, so a width
                // of 5 gives 15 nibbles in 8 bytes.
                if (x % 2 == 1)
                {
                    imageLineOffset = -1;
                }

                for (; imageLineOffset < imageLine.Length; ++imageLineOffset)
                {
                    // new byte
                    if (readHigher)
                    {
                        // ReadByte returns -1 past the end of the stream, and both nibbles of -1
                        // come out as 0x0f.
                        currentByte = this.image.ImageStream.ReadByte();
                        offset = 4;
                    }

                    if (imageLineOffset >= 0)
                    {
                        // Scales a 4-bit value to 8 bits, so 0x0f gives 255 and 8 gives 8 * 255 /
                        // 15 = 136.
                        imageLine[imageLineOffset] = (byte)((byte.MaxValue) * ((currentByte >> offset) & 0x0f) / 0x0f);
                    }

                    // next nibble
                    readHigher = !readHigher;
                    // After a high nibble the next pass reads the low nibble of the same byte. A
                    // fresh byte sets the shift back to 4.
                    offset = 0;
                }
            }

            byte alphaChannelValue = byte.MaxValue;

            int[] chromaKeyMask = this.image.ChromaKeyMask;

            for (int i = 0; i < width; ++i)
            {
                // This is reset for every pixel so that one keyed pixel does not leave the rest of
                // the line transparent.
                alphaChannelValue = byte.MaxValue;

                // skip masked pixels
                if (chromaKeyMask != null && chromaKeyMask.Length >= 6)
                {
                    // Each RGB component must lie within its inclusive min/max pair to make the
                    // pixel transparent. A mask with fewer than six entries turns keying off.
                    if (imageLine[3 * i] >= chromaKeyMask[0] && imageLine[3 * i] <= chromaKeyMask[1] &&
                        imageLine[3 * i + 1] >= chromaKeyMask[2] && imageLine[3 * i + 1] <= chromaKeyMask[3] &&
                        imageLine[3 * i + 2] >= chromaKeyMask[4] && imageLine[3 * i + 2] <= chromaKeyMask[5])
                    {
                        alphaChannelValue = 0;
                    }
                }

                // The outline holds 4 bytes per pixel (RGBA), starting at outlineWidth, which
                // works as a byte offset here.
                outline[outlineWidth + 4 * i] = imageLine[3 * i];
                outline[outlineWidth + 4 * i + 1] = imageLine[3 * i + 1];
                outline[outlineWidth + 4 * i + 2] = imageLine[3 * i + 2];
                outline[outlineWidth + 4 * i + 3] = alphaChannelValue;
            }
        }
    }
}

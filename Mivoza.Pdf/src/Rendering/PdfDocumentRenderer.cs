/*
 * Renders a chosen list of pages of a fixed document and writes them as frames of one TIFF stream.
 * The caller's settings surface only selects the pixel format. It is then cleared, so each page
 * renders into a surface created here and reused while it is large enough. Black-and-white output
 * renders in grayscale, binarizes with the filter taken from the caller's surface and
 * CCITT-encodes the bits before the frame is written. After the call, settings.RenderingSurface
 * holds the last rendered color or grayscale surface.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Imaging.Tiff;
using Mivoza.Pdf.Rendering.Imaging;
using Mivoza.Pdf.Rendering.RenderingSurfaces;
using Mivoza.Pdf.Core.Filters;
using Mivoza.Pdf.Render.Pcl;

namespace Mivoza.Pdf.Rendering
{
    public class PdfDocumentRenderer
    {
        private PdfFixedDocument document;

        public PdfDocumentRenderer(PdfFixedDocument document)
        {
            if (document == null)
            {
                throw new ArgumentNullException(ProcessInvoker.SelectAssistant(14478));
            }

            this.document = document;
        }

        public void ConvertToMultipageImage(PdfRendererSettings settings, Stream output)
        {
            // Appends the last zero-based page index, e.g. 4 for five pages, to a string from
            // ProcessInvoker.SelectAssistant and parses the result as the range.
            string pageRange = ProcessInvoker.SelectAssistant(14424) + (this.document.Pages.Count - 1).ToString(CultureInfo.InvariantCulture);
            this.ConvertToMultipageImage(pageRange, settings, output);
        }

        public void ConvertToMultipageImage(string pageRange, PdfRendererSettings settings, Stream output)
        {
            if (string.IsNullOrEmpty(pageRange))
            {
                throw new ArgumentNullException(ProcessInvoker.SelectAssistant(14429));
            }

            if (settings == null)
            {
                throw new ArgumentNullException(ProcessInvoker.SelectAssistant(14448));
            }

            if (output == null)
            {
                throw new ArgumentNullException(ProcessInvoker.SelectAssistant(14465));
            }

            int[] pageNumbers = this.ParsePageRange(pageRange);
            // The defaults describe 8-bit RGB: TIFF photometric interpretation 2 (RGB), three
            // bytes per pixel and surface kind 0.
            short photometricInterpretation = 2;
            int bitsPerComponent = 8;
            bool isBlackWhite = false;
            int surfaceKind = 0;
            int bytesPerPixel = 3;
            PdfBinarizationFilter binarizationFilter = null;
            
            if (settings.RenderingSurface != null)
            {
                // The checks run in order, so a grayscale or black-and-white surface overrides an
                // alpha setting. Kind 2 serves both, because black-and-white pages are rendered in
                // grayscale, one byte per pixel, before binarization.
                if (settings.RenderingSurface.HasAlphaChannel)
                {
                    surfaceKind = 1;
                    bytesPerPixel = 4;
                }

                if (settings.RenderingSurface.Type == PdfRenderingSurfaceType.GrayscaleByte)
                {
                    photometricInterpretation = 1;
                    surfaceKind = 2;
                    bytesPerPixel = 1;
                }

                if (settings.RenderingSurface != null)
                {
                    if (settings.RenderingSurface.Type == PdfRenderingSurfaceType.BlackWhiteByte)
                    {
                        // Photometric interpretation 1 (BlackIsZero) with 1 bit per component
                        // describes the CCITT data written later. The filter is read here because
                        // the surface is discarded next.
                        photometricInterpretation = 1;
                        bitsPerComponent = 1;
                        isBlackWhite = true;
                        surfaceKind = 2;
                        bytesPerPixel = 1;
                        binarizationFilter = (settings.RenderingSurface as PdfBlackWhiteByteRenderingSurface).BinarizationFilter;
                    }
                }
            }

            // Forces a new surface on the first page; the settings object is modified and keeps
            // the last surface after return.
            settings.RenderingSurface = null;

            // One encoder serves every frame, and its properties are overwritten before each
            // EncodeFrame call.
            TiffEncoder encoder = new TiffEncoder(0, 0, null);

            PdfRenderingSurface image = null;

            PdfStream imageStream = null;
            int frameFlags = 0;

            // An empty page list writes no frames at all.
            for (int i = 0; i < pageNumbers.Length; i++)
            {
                frameFlags = 0;
                // Flag 2 marks the first frame and flag 1 the last, so a one-page range passes 3.
                if (i == 0) { frameFlags |= 2; }
                if (i == pageNumbers.Length - 1) { frameFlags |= 1; }

                PdfPageRenderer renderer = new PdfPageRenderer(this.document.Pages[pageNumbers[i]]);

                if (settings.RenderingSurface == null)
                {
                    switch (surfaceKind)
                    {
                        case 0:
                            image = renderer.CreateRenderingSurface<PdfRgbByteRenderingSurface>(settings.DpiX, settings.DpiY);
                            break;
                        case 1:
                            image = renderer.CreateRenderingSurface<PdfRgbaByteRenderingSurface>(settings.DpiX, settings.DpiY);
                            break;
                        case 2:
                            image = renderer.CreateRenderingSurface<PdfGrayscaleByteRenderingSurface>(settings.DpiX, settings.DpiY);
                            break;
                    }

                    settings.RenderingSurface = image;
                }
                else
                {
                    image = settings.RenderingSurface;
                    PdfSize pageSize = renderer.GetPageImageSize(settings.DpiX, settings.DpiY);
                    int numberOfBytes = (int)(pageSize.Width * pageSize.Height * bytesPerPixel);
                    int surfaceBytes = settings.RenderingSurface.width * settings.RenderingSurface.height * bytesPerPixel;

                    // The previous surface is reused unless the page needs more bytes at this
                    // resolution. For example, a 100x100 RGB surface holds 30000 bytes, so a
                    // 120x90 page needing 32400 gets a new surface.
                    if (numberOfBytes > surfaceBytes)
                    {
                        switch (surfaceKind)
                        {
                            case 0:
                                image = renderer.CreateRenderingSurface<PdfRgbByteRenderingSurface>(settings.DpiX, settings.DpiY);
                                break;
                            case 1:
                                image = renderer.CreateRenderingSurface<PdfRgbaByteRenderingSurface>(settings.DpiX, settings.DpiY);
                                break;
                            case 2:
                                image = renderer.CreateRenderingSurface<PdfGrayscaleByteRenderingSurface>(settings.DpiX, settings.DpiY);
                                break;
                        }

                        settings.RenderingSurface = image;
                    }
                }

                renderer.ConvertPageToImage(settings);

                if (isBlackWhite)
                {
                    PdfBlackWhiteByteRenderingSurface blackWhiteImage = new PdfBlackWhiteByteRenderingSurface(image.width, image.height);
                    // The filter reads the grayscale surface just rendered, and error-diffusion
                    // filters also alter it in place.
                    binarizationFilter.SearchControl((image) as PdfGrayscaleByteRenderingSurface, blackWhiteImage);
                    image = blackWhiteImage;
                    CcittEncoder ccittEncoder = new CcittEncoder(blackWhiteImage.width, blackWhiteImage.height, blackWhiteImage.DisableCommand());
                    imageStream = ccittEncoder.Encode();
                }
                else
                {
                    imageStream = image.DisableCommand();
                }

                encoder.Input = imageStream;
                encoder.Width = image.width;
                encoder.Height = image.height;
                // DPI values are truncated to whole numbers, e.g. 150.9 becomes 150.
                encoder.DpiX = (int)settings.DpiX;
                encoder.DpiY = (int)settings.DpiY;
                encoder.PhotometricInterpretation = photometricInterpretation;
                // Taken from the surface itself rather than from the alpha choice made above.
                encoder.IncludeAlphaChannel = image.HasAlphaChannel;
                encoder.BitsPerComponent = bitsPerComponent;
                encoder.EncodeFrame(output, frameFlags);
            }
        }

        /// <summary>
        /// Splits on commas. Each part is either a single index or an inclusive start-end pair, and
        /// parts that fail to parse, are negative or run backwards are skipped without error.
        /// NumberStyles.Integer allows surrounding white space, order and duplicates are kept, and
        /// no upper bound is checked here, e.g. "0-2, 5,1" yields 0,1,2,5,1.
        /// </summary>
        private int[] ParsePageRange(string range)
        {
            List<int> pages = new List<int>();
            int pageNumber = 0;
            int startPage;
            int endPage;

            string pageRange = range;
            string[] pageRangeParts = pageRange.Split(new char[] { ',' });
            for (int i = 0; i < pageRangeParts.Length; i++)
            {
                int j = pageRangeParts[i].IndexOf('-');

                // A dash at index 0 does not make a range: "-3" is parsed as a single number and
                // rejected as negative. "1-2-3" is skipped because "2-3" does not parse.
                if (j > 0)
                {
                    if (int.TryParse(pageRangeParts[i].Substring(0, j), NumberStyles.Integer, CultureInfo.InvariantCulture, out startPage))
                    {
                        if (int.TryParse(pageRangeParts[i].Substring(j + 1), NumberStyles.Integer, CultureInfo.InvariantCulture, out endPage))
                        {
                            if (startPage >= 0 && startPage <= endPage)
                            {
                                for (int k = startPage; k <= endPage; k++)
                                {
                                    pages.Add(k);
                                }
                            }
                        }
                    }
                }
                else
                {
                    if (int.TryParse(pageRangeParts[i], NumberStyles.Integer, CultureInfo.InvariantCulture, out pageNumber))
                    {
                        if (pageNumber >= 0)
                        {
                            pages.Add(pageNumber);
                        }
                    }
                }
            }

            return pages.ToArray();
        }
    }
}

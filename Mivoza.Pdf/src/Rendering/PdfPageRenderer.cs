/*
 * Renders one PDF page to a pixel surface and can encode the result into a stream as raw surface
 * data, PNG or TIFF. PrintReference turns the page's crop box, or its media box when there is
 * none, into a device matrix and a pixel bounding box for a given resolution. The size and box
 * queries and the conversion all build on that box. Conversion builds a render list from the page
 * through ActionEditor. ConvertRenderListToImage then picks or creates a surface, draws the list
 * with PdfTileRenderer using the GraphicRenderer set on this object, and passes the result to the
 * raw writer, EncodePng or EncodeTiff.
 */
using System;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Filters;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Imaging.Png;
using Mivoza.Pdf.Imaging.Tiff;
using Mivoza.Pdf.Render.Pcl;
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Rendering
{
	public class PdfPageRenderer
	{
		private PdfPage _page;
		/// <summary>
		/// Replaced on every PrintReference call, so it holds the transform for the last resolution
		/// asked for.
		/// </summary>
		private PdfMatrix _matrix;
		/// <summary>
		/// Handed to each PdfTileRenderer; it stays null unless GraphicRenderer is set before
		/// conversion.
		/// </summary>
		private IGraphicRenderer _graphicRenderer;

		public PdfPageRenderer(PdfPage page)
		{
			_page = page;
		}

		public IGraphicRenderer GraphicRenderer
		{
			get { return _graphicRenderer; }
			set { _graphicRenderer = value; }
		}

		public T CreateRenderingSurface<T>(double dpiX, double dpiY) where T : PdfRenderingSurface, new()
		{
			PdfSize imageSize = GetPageImageSize(dpiX, dpiY);
			T surface = new T();
			// The casts truncate any fractional width or height toward zero.
			surface.SetSize((int)imageSize.Width, (int)imageSize.Height);
			return surface;
		}

		public PdfSize GetPageImageSize(double dpi)
		{
			return GetPageImageSize(dpi, dpi);
		}

		public PdfSize GetPageImageSize(double dpiX, double dpiY)
		{
			int[] imageBox = GetPageImageBox(dpiX, dpiY);
			return new PdfSize(imageBox[2] - imageBox[0], imageBox[3] - imageBox[1]);
		}

		/// <summary>
		/// Returns the pixel box in the order {X1, Y1, X2, Y2}; GetPageImageSize subtracts by these
		/// positions.
		/// </summary>
		public int[] GetPageImageBox(double dpiX, double dpiY)
		{
			BoundingBox bbox = PrintReference(dpiX, dpiY);

			return new int[] { bbox.X1, bbox.Y1, bbox.X2, bbox.Y2 };
		}

		/// <summary>
		/// Builds the page-to-pixel matrix, stores it in _matrix and returns the page rectangle
		/// mapped through it.
		/// </summary>
		internal BoundingBox PrintReference(double dpiX, double dpiY)
		{
			// get page crop or media box
			PdfStandardRectangle rect = _page.CropBox;

			if (rect == null)
			{
				rect = _page.MediaBox;
			}

			BoundingBox bb = new BoundingBox(rect.LLX, rect.LLY, rect.URX, rect.URY);

			// standardize rectangle
			rect = new PdfStandardRectangle(bb.X1, bb.Y1, bb.X2, bb.Y2);

			// create transformation matrix
			_matrix = new PdfMatrix();

			// calculate scaling factors for x and y
			double sx = dpiX / 72.0;
			// PDF user space has 72 units per inch, so 144 dpi gives a scale of 2.
			double sy = dpiY / 72.0;

			// Moving the upper-left corner (LLX, URY) to the origin and scaling y by -sy flips the
			// page so y grows downward. An unrotated 612 by 792 box at 144 dpi spans 1224 by 1584
			// pixels.
			_matrix.Translate(-rect.LLX, -rect.URY);
			_matrix.Multiply(PdfMatrix.ScaledMatrix(sx, -sy), true);

			// Rotation is folded into the same matrix, so the returned box is that of the rotated
			// page.
			_matrix.Multiply(PdfMatrix.RotatedMatrix(_page.Rotation), true);

			// transform page rectangle
			double[] pt = _matrix.TransformRectangle(rect.LLX, rect.LLY, rect.URX, rect.URY);

			return new BoundingBox(pt[0], pt[1], pt[2], pt[3]);
		}

		public PdfSize ConvertPageToImage(PdfRendererSettings settings)
		{
			if (settings == null)
			{
				throw new ArgumentNullException("settings");
			}

			if (settings.RenderingSurface == null)
			{
				throw new ArgumentNullException("settings.RenderingSurface");
			}

			// The null stream means nothing is encoded, so the Raw format has no effect and the
			// drawing stays in the caller's surface.
			return ConvertPageToImage(null, PdfPageImageFormat.Raw, settings);
		}

		public PdfSize ConvertPageToImage(double resolution, Stream stream, PdfPageImageFormat pageImageFormat)
		{
			PdfRendererSettings settings = new PdfRendererSettings();
			// One resolution serves both axes and no surface is set, so an RGBA surface is created
			// during conversion.
			settings.DpiX = settings.DpiY = resolution;

			return ConvertPageToImage(stream, pageImageFormat, settings);
		}

		public PdfSize ConvertPageToImage(Stream stream, PdfPageImageFormat pageImageFormat, PdfRendererSettings settings)
		{
			// A fresh render list is built on each call. To render a page several times, build the
			// list once with ConvertPageToRenderList and pass it to ConvertRenderListToImage.
			PdfRenderList renderList = ConvertPageToRenderList();

			return ConvertRenderListToImage(renderList, stream, pageImageFormat, settings);
		}

		public PdfRenderList ConvertPageToRenderList()
		{
			ActionEditor renderListBuilder = new ActionEditor(_page);
			PdfRenderNode rootNode = renderListBuilder.BuildRenderList();

			return new PdfRenderList(rootNode);
		}

		public PdfSize ConvertRenderListToImage(PdfRenderList renderList, Stream stream, PdfPageImageFormat pageImageFormat, PdfRendererSettings settings)
		{
			//get page crop or media box
			PdfStandardRectangle rect = _page.CropBox;

			if (rect == null)
			{
				rect = _page.MediaBox;
			}

			if (settings == null)
			{
				// Null settings fall back to the PdfRendererSettings defaults: 96 dpi and no
				// caller surface.
				settings = new PdfRendererSettings();
			}

			BoundingBox bb = PrintReference(settings.DpiX, settings.DpiY);

			PdfRenderingSurface surface = settings.RenderingSurface;

			// A black-and-white surface is not drawn on directly: the page is drawn in grey and
			// later thresholded into that surface: by the encoders for PNG and TIFF, otherwise
			// right after drawing.
			if (surface != null && surface.Type == PdfRenderingSurfaceType.BlackWhiteByte)
			{
				// create gray scale surface
				surface = new PdfGrayscaleByteRenderingSurface(bb.X1, bb.Y1, bb.X2 - bb.X1, bb.Y2 - bb.Y1);
			}
			else if (surface == null)
			{
				surface = new PdfRgbaByteRenderingSurface(bb.X1, bb.Y1, bb.X2 - bb.X1, bb.Y2 - bb.Y1);
			}


			// A surface too small for the pixel box is rejected before anything is drawn.
			if (surface.CanHoldSize(bb.X2 - bb.X1, bb.Y2 - bb.Y1) == false)
			{
				throw new ArgumentException(PdfResourceStrings.InvalidRenderingSurfaceSize);
			}

			// set surface origin and final size
			surface.X = bb.X1;
			surface.Y = bb.Y1;
			surface.width = bb.X2 - bb.X1;
			surface.height = bb.Y2 - bb.Y1;

			PdfTileRenderer tileRenderer = new PdfTileRenderer();
			tileRenderer.Renderer = _graphicRenderer;

			tileRenderer.RenderSurface(surface, rect, settings, renderList, _page.Rotation);

			// Thresholding happens here only when no PNG or TIFF encoder will do it, so it never
			// runs twice.
			if (settings.RenderingSurface != null && settings.RenderingSurface.Type == PdfRenderingSurfaceType.BlackWhiteByte
				&& (stream == null || (pageImageFormat != PdfPageImageFormat.Png && pageImageFormat != PdfPageImageFormat.Tiff)))
			{
				// apply threshold filter (to black and white)
				PdfBlackWhiteByteRenderingSurface blackWhiteSurface = settings.RenderingSurface as PdfBlackWhiteByteRenderingSurface;
				blackWhiteSurface.BinarizationFilter.SearchControl(surface as PdfGrayscaleByteRenderingSurface, blackWhiteSurface);

				surface = blackWhiteSurface;
			}

			if (stream != null)
			{
				switch (pageImageFormat)
				{
					case PdfPageImageFormat.Raw:
					// Raw and any unlisted format write the surface's own data without encoding.
					default:
						{
							surface.WriteTo(stream);

							break;
						}
					case PdfPageImageFormat.Png:
						{
							EncodePng(surface, settings, stream);

							break;
						}
					case PdfPageImageFormat.Tiff:
						{
							EncodeTiff(surface, settings, stream);

							break;
						}
				}
			}

			// The pixel size of the page box is returned whether or not anything was written to a
			// stream.
			return new PdfSize(bb.X2 - bb.X1, bb.Y2 - bb.Y1);
		}

		/// <summary>
		/// Writes PNG at 8 bits per component, or at 1 bit after thresholding the grey surface into
		/// the caller's black-and-white surface.
		/// </summary>
		private void EncodePng(PdfRenderingSurface surface, PdfRendererSettings settings, Stream stream)
		{
			int bitsPerComponent = 8;

			if (settings.RenderingSurface != null && settings.RenderingSurface.Type == PdfRenderingSurfaceType.BlackWhiteByte)
			{
				bitsPerComponent = 1;

				// apply threshold filter (to black and white)
				PdfBlackWhiteByteRenderingSurface blackWhiteSurface = settings.RenderingSurface as PdfBlackWhiteByteRenderingSurface;
				blackWhiteSurface.BinarizationFilter.SearchControl(surface as PdfGrayscaleByteRenderingSurface, blackWhiteSurface);

				surface = blackWhiteSurface;
			}

			PngEncoder pngEncoder = new PngEncoder(surface.width, surface.height, surface.DisableCommand());
			pngEncoder.BitsPerComponent = bitsPerComponent;
			pngEncoder.Encode(stream);
		}

		private void EncodeTiff(PdfRenderingSurface surface, PdfRendererSettings settings, Stream stream)
		{
			// TIFF photometric code 2 means RGB and 1 means black-is-zero greyscale.
			short photometricInterpretation = 2;
			int bitsPerComponent = 8;

			PdfStream streamData = surface.DisableCommand();

			TiffEncoder tiffEncoder;

			// This is checked before the black-and-white swap, so the grey surface made for
			// black-and-white output also gives 1.
			if (surface.Type == PdfRenderingSurfaceType.GrayscaleByte)
			{
				photometricInterpretation = 1;
			}

			if (settings.RenderingSurface != null && settings.RenderingSurface.Type == PdfRenderingSurfaceType.BlackWhiteByte)
			{
				bitsPerComponent = 1;

				// apply threshold filter (to black and white)
				PdfBlackWhiteByteRenderingSurface blackWhiteSurface = settings.RenderingSurface as PdfBlackWhiteByteRenderingSurface;
				blackWhiteSurface.BinarizationFilter.SearchControl(surface as PdfGrayscaleByteRenderingSurface, blackWhiteSurface);

				surface = blackWhiteSurface;

				// CCITT
				CcittEncoder ccittEncoder = new CcittEncoder(blackWhiteSurface.width, blackWhiteSurface.height, blackWhiteSurface.DisableCommand());

				// The CCITT-compressed data replaces the surface data read above.
				streamData = ccittEncoder.Encode();
			}

			tiffEncoder = new TiffEncoder(surface.Width, surface.Height, streamData);

			// The resolution is truncated for the TIFF tags, so 150.7 dpi is written as 150.
			tiffEncoder.DpiX = (int)settings.DpiX;
			tiffEncoder.DpiY = (int)settings.DpiY;
			tiffEncoder.PhotometricInterpretation = photometricInterpretation;
			tiffEncoder.IncludeAlphaChannel = surface.HasAlphaChannel;

			tiffEncoder.BitsPerComponent = bitsPerComponent;
			tiffEncoder.Encode(stream);
		}
	}
}

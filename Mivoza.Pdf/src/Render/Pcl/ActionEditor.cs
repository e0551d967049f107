/*
 * Builds a render-node tree for one PDF page by parsing its content and forwarding each drawing
 * event from the parser to a DialogStream, whose RootNode is the result. BuildRenderList first
 * sets pageMatrix, which maps user space to output space, and then runs RenderPage. RenderPage
 * joins the page's content streams, parses them, and then paints each annotation's normal
 * appearance. The event handlers combine the graphics-state CTM with pageMatrix before calling the
 * renderer. Form XObjects, tiling patterns and Type 3 glyphs start nested parsers wired to the
 * same handlers, so drawing recurses through this class. pageMatrix is shared state and is swapped
 * for a glyph matrix while a Type 3 glyph is parsed.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Exceptions;
using Mivoza.Pdf.Forms;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Text;
using Mivoza.Pdf.Rendering;
using Mivoza.Pdf.Rendering.Core;

namespace Mivoza.Pdf.Render.Pcl
{
	internal class ActionEditor
	{
		/// <summary>
		/// The page whose crop box, rotation, content, resources and annotations are rendered.
		/// </summary>
		private PdfPage pdfPage;
		/// <summary>
		/// Maps PDF user space to output space. BuildRenderList sets it, and PaintGlyphProcedures
		/// replaces it with a glyph matrix for the duration of each Type 3 glyph parse.
		/// </summary>
		private PdfMatrix pageMatrix;
		/// <summary>
		/// Receives every drawing call. RenderPage creates a new one on each run, so each
		/// BuildRenderList returns a fresh tree.
		/// </summary>
		private DialogStream pdfToRasterRenderer;
		/// <summary>
		/// Parsers currently running that Stop can reach. The page parser and form parsers are
		/// added before ParseContent and removed after it returns.
		/// </summary>
		private List<NodeType> pdfContentStreamParsers;

		internal ActionEditor(PdfPage pdfPage)
		{
			this.pdfPage = pdfPage;
			pdfContentStreamParsers = new List<NodeType>();
		}
		
		/// <summary>
		/// Sets up pageMatrix from the crop box, or from the media box when there is no crop box,
		/// and the page rotation, then renders the page.
		/// </summary>
		internal PdfRenderNode BuildRenderList()
		{
			PdfStandardRectangle cropBox = pdfPage.CropBox;
			if (cropBox == null)
			{
				cropBox = pdfPage.MediaBox;
			}			
			// The rectangle is rebuilt from a BoundingBox, and the translation below uses the LLX
			// and URY of the rebuilt rectangle.
			BoundingBox box = new BoundingBox(cropBox.LLX, cropBox.LLY, cropBox.URX, cropBox.URY);
			cropBox = new PdfStandardRectangle(box.X1, box.Y1, box.X2, box.Y2);

			pageMatrix = new PdfMatrix();
			// Both scale factors are 1, so output units equal PDF units before rotation.
			double imageScaleWidth = 1d;
			double imageScaleHeight = 1d;
			// Translating by (-LLX, -URY) and then flipping y puts the crop box's top-left corner
			// at the origin, with y growing downward. For a 0 0 612 792 box, (0,792) maps to (0,0)
			// and (612,0) maps to (612,792).
			pageMatrix.Translate(-cropBox.LLX, -cropBox.URY);
			pageMatrix.Multiply(PdfMatrix.ScaledMatrix(imageScaleWidth, -imageScaleHeight), true);
			pageMatrix.Multiply(PdfMatrix.RotatedMatrix(pdfPage.Rotation), true);

			return RenderPage();
		}

		/// <summary>
		/// Calls Stop on every parser in the list at that moment, including nested form parsers
		/// that are still running.
		/// </summary>
		internal void Stop()
		{
			for (int i = 0; i < pdfContentStreamParsers.Count; i++)
			{
				pdfContentStreamParsers[i].Stop();
			}
		}

		private PdfRenderNode RenderPage()
		{
			#region page size

			PdfStandardRectangle cropBox = pdfPage.CropBox;
			if (cropBox == null)
			{
				cropBox = pdfPage.MediaBox;
			}

			#endregion

			// A new renderer per call discards any nodes from an earlier render.
			pdfToRasterRenderer = new DialogStream();
		
			#region page stream

			PdfStream mainPdfStream = null;

			// /Contents may be either an array of streams or a single stream. When it is neither,
			// mainPdfStream stays null and only annotations are drawn.
			PdfCosArray contents = pdfPage.CosDictionary[PdfNames.Contents] as PdfCosArray;
			if (contents != null)
			{
				// The decoded array parts are copied into one buffer so the parser sees a single
				// content stream.
				mainPdfStream = new PdfBlockStream();
				for (int i = 0; i < contents.Length; i++)
				{
					PdfCosStream contentStream = contents[i] as PdfCosStream;
					if (contentStream != null)
					{
						// The raw stream position is saved and restored around decoding so that
						// reading DecodedStream leaves the stream where it was.
						long originalPos = contentStream.InternalStream.Position;
						contentStream.DecodedStream.WriteTo(mainPdfStream);
						// A space byte between parts keeps the last token of one stream from
						// joining the first token of the next.
						mainPdfStream.WriteByte(32);
						contentStream.InternalStream.Position = originalPos;
					}
				}
			}
			else
			{
				PdfCosStream contentsStream = pdfPage.CosDictionary[PdfNames.Contents] as PdfCosStream;
				if (contentsStream != null)
				{
					mainPdfStream = contentsStream.DecodedStream;
				}				
			}

			#endregion

			#region draw page

			// PdfInvalidPageContentException is swallowed, so a malformed page returns the nodes
			// built before the error. Annotations not yet drawn at that point are skipped.
			try
			{
				if (mainPdfStream != null)
				{
					// WriteTo leaves the buffer positioned at its end, so parsing must start from
					// 0.
					mainPdfStream.Position = 0;
					NodeType contentStreamParser = new NodeType();
					contentStreamParser.Context = pdfPage;
					// The parser is registered before parsing so that Stop can interrupt it, and
					// it is removed once parsing returns.
					pdfContentStreamParsers.Add(contentStreamParser);

					SubscribeToEvents(contentStreamParser);

					contentStreamParser.ParseContent(mainPdfStream, true, true);

					UnsubscribeFromEvents(contentStreamParser);

					pdfContentStreamParsers.Remove(contentStreamParser);
				}

				// Annotations are drawn after the page content, so they sit on top of it.
				for (int i = 0; i < pdfPage.Annotations.Count; i++)
				{
					DrawAnnotation(pdfPage.Annotations[i]);
				}
			}
			catch (PdfInvalidPageContentException)
			{
			}

			#endregion

			return pdfToRasterRenderer.RootNode;
		}

		/// <summary>
		/// Paints an annotation's normal appearance stream, scaled so its transformed BBox fills
		/// the annotation's /Rect. A check widget uses its checked or unchecked appearance
		/// according to Checked. Nothing is drawn when there is no appearance, no /Rect, no BBox,
		/// or a zero-width or zero-height rect.
		/// </summary>
		private void DrawAnnotation(PdfAnnotation annot)
		{
			// render normal appearance only

			PdfCosStream normalAppearance = null;

			PdfCheckWidget checkBox = annot as PdfCheckWidget;
			if (checkBox != null)
			{
				PdfAnnotationAppearance appearance = checkBox.Checked
					? checkBox.CheckedStateNormalAppearance
					: checkBox.UncheckedStateNormalAppearance;

				if (appearance != null)
				{
					normalAppearance = appearance.CosDictionary as PdfCosStream;
				}
			}			
			else if (annot.NormalAppearance != null)
			{
				normalAppearance = annot.NormalAppearance.CosDictionary as PdfCosStream;
			}

			if (normalAppearance != null)
			{
				PdfCosArray annotationRectCosArray = annot.CosDictionary[PdfNames.Rect] as PdfCosArray;

				if (annotationRectCosArray != null)
				{
					double annotationX1 = annotationRectCosArray.GetElementAsNumber(0);
					double annotationY1 = annotationRectCosArray.GetElementAsNumber(1);
					double annotationX2 = annotationRectCosArray.GetElementAsNumber(2);
					double annotationY2 = annotationRectCosArray.GetElementAsNumber(3);

					double annotationWidth = annotationX2 - annotationX1;
					double annotationHeight = annotationY2 - annotationY1;

					PdfCosArray bbox = normalAppearance[PdfNames.BBox] as PdfCosArray;

					if (bbox != null && annotationWidth != 0d && annotationHeight != 0d)
					{
						double[] bboxValues = {
							bbox.GetElementAsNumber(0),
							bbox.GetElementAsNumber(1),
							bbox.GetElementAsNumber(2),
							bbox.GetElementAsNumber(3),
						};

						PdfCosArray matrix = normalAppearance[PdfNames.Matrix] as PdfCosArray;

						PdfMatrix m = matrix != null
							? PackageDesigner.MatrixFromArray(matrix)
							: new PdfMatrix();

						// The BBox corners are mapped by the appearance Matrix before fitting, and
						// PaintFormXObject applies that same Matrix again when it paints.
						PackageDesigner.TransformBounds(m, bboxValues);

						// A degenerate BBox gives a scale of 0 instead of a division by zero. For
						// example, with BBox 0 0 100 20 and Rect 50 700 250 740, sx = 200/100 = 2,
						// sy = 40/20 = 2, ox = 50 and oy = 700, so (0,0) maps to (50,700) and
						// (100,20) maps to (250,740).
						double sx = bboxValues[2] == bboxValues[0] ? 0 : annotationWidth/(bboxValues[2] - bboxValues[0]);
						double sy = bboxValues[3] == bboxValues[1] ? 0 : annotationHeight/(bboxValues[3] - bboxValues[1]);
						double ox = annotationX1 - bboxValues[0] * sx;
						double oy = annotationY1 - bboxValues[1] * sy;

						PdfRenderingGraphicsState rgs = new PdfRenderingGraphicsState();
						// The CTM is in user space; the handlers apply pageMatrix later.
						rgs.CTM = new PdfMatrix(sx, 0, 0, sy, ox, oy);

						// Goes through the same path as a form painted by the content stream.
						PdfToRasterRenderer_PaintFormXObject(normalAppearance, rgs);
					}
				}
			}
		}

		/// <summary>
		/// Wires all twelve parser events to this class's handlers. Every nested parser is wired
		/// the same way, so nested content reaches the same renderer.
		/// </summary>
		private void SubscribeToEvents(NodeType contentStreamParser)
		{
			contentStreamParser.strokePath += PdfToRasterRenderer_DrawPath;
			contentStreamParser.fillPath += PdfToRasterRenderer_FillPath;
			contentStreamParser.clipPath += PdfToRasterRenderer_ClipPath;
			contentStreamParser.endClip += PdfToRasterRenderer_EndClip;
			contentStreamParser.paintShading += PdfToRasterRenderer_PaintShading;
			contentStreamParser.paintSoftMask += PdfToRasterRenderer_PaintSoftMask;
			contentStreamParser.paintImage += PdfToRasterRenderer_PaintImage;
			contentStreamParser.paintMaskedImage += PdfToRasterRenderer_PaintMaskedImage;
			contentStreamParser.paintImageMask += PdfToRasterRenderer_PaintStencilMask;
			contentStreamParser.paintFormXObject += PdfToRasterRenderer_PaintFormXObject;
			contentStreamParser.paintPattern += PdfToRasterRenderer_PaintPattern;
			contentStreamParser.paintText += PdfToRasterRenderer_PaintText;
		}

		/// <summary>
		/// Must remove exactly the handlers added in SubscribeToEvents, so a parser that is reused
		/// keeps no link to this instance.
		/// </summary>
		private void UnsubscribeFromEvents(NodeType contentStreamParser)
		{
			contentStreamParser.strokePath -= PdfToRasterRenderer_DrawPath;
			contentStreamParser.fillPath -= PdfToRasterRenderer_FillPath;
			contentStreamParser.clipPath -= PdfToRasterRenderer_ClipPath;
			contentStreamParser.endClip -= PdfToRasterRenderer_EndClip;
			contentStreamParser.paintShading -= PdfToRasterRenderer_PaintShading;
			contentStreamParser.paintSoftMask -= PdfToRasterRenderer_PaintSoftMask;
			contentStreamParser.paintImage -= PdfToRasterRenderer_PaintImage;
			contentStreamParser.paintMaskedImage -= PdfToRasterRenderer_PaintMaskedImage;
			contentStreamParser.paintImageMask -= PdfToRasterRenderer_PaintStencilMask;
			contentStreamParser.paintFormXObject -= PdfToRasterRenderer_PaintFormXObject;
			contentStreamParser.paintPattern -= PdfToRasterRenderer_PaintPattern;
			contentStreamParser.paintText -= PdfToRasterRenderer_PaintText;
		}

		#region PdfToRasterRenderer event handlers

		/// <summary>
		/// Strokes a path in output space. The CTM is copied before pageMatrix is appended, so
		/// pgs.CTM is not changed. Nothing is drawn without a stroke colour space. A pattern colour
		/// space with no pattern set falls through to an ordinary stroke.
		/// </summary>
		private void PdfToRasterRenderer_DrawPath(GraphicPath path, PdfRenderingGraphicsState pgs)
		{
			PdfMatrix ctm = new PdfMatrix(pgs.CTM);
			ctm.Multiply(pageMatrix, true);

			if (pgs.StrokeColorSpace != null)
			{
				if (pgs.StrokeColorSpace.Type == PdfColorSpaceType.Pattern)
				{
					if (pgs.StrokePattern != null)
					{
						// A shading pattern is painted inside a group sized to the path's bounds
						// and clipped to the stroke outline. The shading is given pageMatrix
						// rather than the combined ctm.
						if (pgs.StrokePattern.Shading != null)
						{							
							#region apply clipping

							double[] testbbox = pdfToRasterRenderer.GetPathBoundingBox(path, pgs, true);
							pdfToRasterRenderer.BeginTransparencyGroupOrMask(testbbox, pgs);

							#endregion

							pdfToRasterRenderer.ClipStrokePath(path, pgs, ctm);
							pdfToRasterRenderer.FillShading(pgs.StrokePattern.Shading, pgs, pageMatrix, false);
							pdfToRasterRenderer.EndClip();

							#region apply clipping

							pdfToRasterRenderer.EndTransparencyGroupOrMask(pgs);

							#endregion
						}
						else
						{
							// A tiling pattern is clipped to the stroke outline and then filled
							// with the tile.
							pdfToRasterRenderer.ClipStrokePath(path, pgs, ctm);
							pdfToRasterRenderer.RenderPattern(path, pgs, pageMatrix, true);
							pdfToRasterRenderer.EndClip();
						}

						return;
					}
				}

				pdfToRasterRenderer.StrokePath(path, pgs, ctm);
			}
		}

		/// <summary>
		/// Fills a path the same way DrawPath strokes one, with the fill colour space and fill
		/// pattern, the given fill rule and the given anti-alias flag.
		/// </summary>
		private void PdfToRasterRenderer_FillPath(GraphicPath path, PdfRenderingGraphicsState pgs, PdfFillMode fillMode, bool antiAlias)
		{
			PdfMatrix ctm = new PdfMatrix(pgs.CTM);
			ctm.Multiply(pageMatrix, true);

			if (pgs.FillColorSpace != null)
			{
				if (pgs.FillColorSpace.Type == PdfColorSpaceType.Pattern)
				{
					if (pgs.FillPattern != null)
					{
						if (pgs.FillPattern.Shading != null)
						{
							#region apply clipping
							
							double[] testbbox = pdfToRasterRenderer.GetPathBoundingBox(path, pgs, antiAlias);
							pdfToRasterRenderer.BeginTransparencyGroupOrMask(testbbox, pgs);

							#endregion

							pdfToRasterRenderer.ClipPath(path, pgs, ctm, fillMode);
							pdfToRasterRenderer.FillShading(pgs.FillPattern.Shading, pgs, pageMatrix, antiAlias);
							pdfToRasterRenderer.EndClip();						

							#region apply clipping

							// After a pattern fill, the clip depth on pgs is lowered by one.
							pgs.ClipDepth = pgs.ClipDepth - 1;
							pdfToRasterRenderer.EndTransparencyGroupOrMask(pgs);

							#endregion
						}
						else
						{
							pdfToRasterRenderer.ClipPath(path, pgs, ctm, fillMode);
							pdfToRasterRenderer.RenderPattern(path, pgs, pageMatrix, antiAlias);
							pdfToRasterRenderer.EndClip();

							#region apply clipping

							pgs.ClipDepth = pgs.ClipDepth - 1;

							#endregion
						}

						return;
					}
				}

				pdfToRasterRenderer.FillPath(path, pgs, ctm, fillMode, antiAlias);
			}
		}
		
		/// <summary>
		/// Clips with the path mapped to output space through a copy of the CTM joined with
		/// pageMatrix.
		/// </summary>
		private void PdfToRasterRenderer_ClipPath(GraphicPath path, PdfRenderingGraphicsState pgs, PdfFillMode fillMode)
		{
			PdfMatrix ctm = new PdfMatrix(pgs.CTM);
			ctm.Multiply(pageMatrix, true);
			pdfToRasterRenderer.ClipPath(path, pgs, ctm, fillMode);
		}
		
		/// <summary>
		/// Closes the most recent clip opened on the renderer.
		/// </summary>
		private void PdfToRasterRenderer_EndClip()
		{
			pdfToRasterRenderer.EndClip();
		}
		
		/// <summary>
		/// Paints a shading in output space, always with anti-aliasing.
		/// </summary>
		private void PdfToRasterRenderer_PaintShading(GraphicShading shading, PdfRenderingGraphicsState pgs)
		{
			PdfMatrix ctm = new PdfMatrix(pgs.CTM);
			ctm.Multiply(pageMatrix, true);
			pdfToRasterRenderer.FillShading(shading, pgs, ctm, true); //antialias = true
		}

		/// <summary>
		/// pgs.CTM is changed in place, not copied, because FillImage reads the transform from pgs.
		/// Its six components are saved and written back afterwards so the caller keeps its
		/// user-space CTM.
		/// </summary>
		private void PdfToRasterRenderer_PaintImage(GraphicImage dImage, PdfRenderingGraphicsState pgs)
		{
			var ctm = pgs.CTM;
			double m11 = ctm.M11;
			double m12 = ctm.M12;
			double m21 = ctm.M21;
			double m22 = ctm.M22;
			double tx = ctm.TX;
			double ty = ctm.TY;

			ctm.Multiply(pageMatrix, true);
			pdfToRasterRenderer.FillImage(dImage, pgs);

			ctm.M11 = m11;
			ctm.M12 = m12;
			ctm.M21 = m21;
			ctm.M22 = m22;
			ctm.TX = tx;
			ctm.TY = ty;
		}

		/// <summary>
		/// Same save, combine and restore of the CTM as PaintImage, drawing through
		/// FillImageWithMask.
		/// </summary>
		private void PdfToRasterRenderer_PaintMaskedImage(GraphicImage dImage, PdfRenderingGraphicsState pgs)
		{
			var ctm = pgs.CTM;
			double m11 = ctm.M11;
			double m12 = ctm.M12;
			double m21 = ctm.M21;
			double m22 = ctm.M22;
			double tx = ctm.TX;
			double ty = ctm.TY;

			ctm.Multiply(pageMatrix, true);
			pdfToRasterRenderer.FillImageWithMask(dImage, pgs);

			ctm.M11 = m11;
			ctm.M12 = m12;
			ctm.M21 = m21;
			ctm.M22 = m22;
			ctm.TX = tx;
			ctm.TY = ty;
		}

		/// <summary>
		/// Same save, combine and restore of the CTM as PaintImage, drawing through FillImageMask.
		/// </summary>
		private void PdfToRasterRenderer_PaintStencilMask(GraphicImage dImage, PdfRenderingGraphicsState pgs)
		{
			var ctm = pgs.CTM;
			double m11 = ctm.M11;
			double m12 = ctm.M12;
			double m21 = ctm.M21;
			double m22 = ctm.M22;
			double tx = ctm.TX;
			double ty = ctm.TY;

			ctm.Multiply(pageMatrix, true);
			pdfToRasterRenderer.FillImageMask(dImage, pgs);
			
			ctm.M11 = m11;
			ctm.M12 = m12;
			ctm.M21 = m21;
			ctm.M22 = m22;
			ctm.TX = tx;
			ctm.TY = ty;
		}

		/// <summary>
		/// Paints a form XObject by parsing its stream with a nested parser. The parser runs on a
		/// copy of the state whose CTM includes the form Matrix, so the caller's state keeps its
		/// CTM. A form with no BBox draws nothing.
		/// </summary>
		private void PdfToRasterRenderer_PaintFormXObject(PdfCosStream formCosStream, PdfRenderingGraphicsState pgs)
		{
			PdfMatrix ctm = new PdfMatrix(pgs.CTM);

			PdfFormXObject formXObj = new PdfFormXObject(formCosStream);
			PdfMatrix objectMatrix = formXObj.Matrix;
			if (objectMatrix != null)
			{
				ctm.Multiply(objectMatrix, false);
			}

			PdfRenderingGraphicsState state = new PdfRenderingGraphicsState(pgs);
			state.AllocateNode = true;
			state.CTM = ctm;

			PdfCosArray box = formCosStream[PdfNames.BBox] as PdfCosArray;
			if (box != null)
			{
				double[] bbox = Control.SelectAssistant(box);
				// When SelectAssistant yields the inverted box 32768, 32768, -32768, -32768, the
				// form is skipped without drawing.
				if ((bbox[0] == 32768) && (bbox[1] == 32768) && (bbox[2] == -32768) && (bbox[3] == -32768))
				{
					return;
				}

				if (bbox.Length >= 4)
				{
					// The clip rectangle stays in form space; PdfToRasterRenderer_ClipPath maps it
					// through state.CTM and pageMatrix.
					GraphicPath clipPath = CreateRectanglePath(bbox);

					// With a non-Normal blend mode or an active soft mask, the form is drawn
					// inside a group bounded by its BBox in user space. BeginClipping then maps
					// that box through pageMatrix.
					if ((pgs.BlendMode != PdfBlendMode.Normal) || (pgs.UpdateImage != null))
					{
						PackageDesigner.TransformBounds(ctm, bbox);
						BeginClipping(bbox, state);
					}

					PdfTransparencyGroup trGroup = formXObj.TransparencyGroup as PdfTransparencyGroup;
					
					if (trGroup != null)
					{
						// When the blend mode is not Normal or a soft mask is active, the bbox was
						// already transformed by ctm above, so it is transformed only once here.
						if ((pgs.BlendMode == PdfBlendMode.Normal) && (pgs.UpdateImage == null))
						{
							PackageDesigner.TransformBounds(ctm, bbox);
						}

						// Groups open before the clip and close after it, in reverse order: clip,
						// then transparency group, then blend group.
						BeginTransparencyGroup(bbox, state, trGroup);
					}

					PdfToRasterRenderer_ClipPath(clipPath, state, PdfFillMode.NonZeroWinding);

					// The nested parser starts from the form's state and the form's own context.
					NodeType parser = new NodeType(state);
					parser.Context = new PdfFormXObject(formCosStream);
					pdfContentStreamParsers.Add(parser);

					SubscribeToEvents(parser);

					// Each nested parser is added to the list while it runs, so Stop can
					// stop form content as well.
					parser.ParseContent(formCosStream.DecodedStream, true, false);
					parser.HandleEndParsing();
					
					UnsubscribeFromEvents(parser);
					pdfContentStreamParsers.Remove(parser);

					PdfToRasterRenderer_EndClip();

					if (trGroup != null)
					{
						EndTransparencyGroup();
					}

					if ((pgs.BlendMode != PdfBlendMode.Normal) || (pgs.UpdateImage != null))
					{					
						#region apply clipping

						EndClipping(pgs);

						#endregion
					}			
				}
			}
		}

		/// <summary>
		/// Renders the active soft mask's form into a mask before the masked content is drawn. The
		/// mask BBox is mapped by the CTM combined with the mask Matrix, and then by pageMatrix,
		/// into output space for BeginSoftMask.
		/// </summary>
		private void PdfToRasterRenderer_PaintSoftMask(PdfRenderingGraphicsState pgs)
		{
			if (pgs.UpdateImage != null)
			{
				PdfCosArray maskBox = pgs.UpdateImage.Mask.CosDictionary[PdfNames.BBox] as PdfCosArray;
				double[] bbox = Control.SelectAssistant(maskBox);

				PdfMatrix maskMatrix = new PdfMatrix(pgs.CTM);
				if (pgs.UpdateImage.Mask.Matrix != null)
				{
					maskMatrix.Multiply(pgs.UpdateImage.Mask.Matrix, false);
				}

				PackageDesigner.TransformBounds(maskMatrix, bbox);
				PackageDesigner.TransformBounds(pageMatrix, bbox);
				pdfToRasterRenderer.BeginSoftMask(bbox, pgs);

				// The mask is drawn with no soft mask, Normal blend and full alpha. Because
				// UpdateImage is null here, PaintFormXObject does not open a blend group for the
				// mask itself.
				PdfRenderingGraphicsState maskState = new PdfRenderingGraphicsState(pgs);
				maskState.UpdateImage = null;
				maskState.BlendMode = PdfBlendMode.Normal;
				maskState.FillAlpha = 1d;
				maskState.StrokeAlpha = 1d;

				PdfGroupXObject maskGroup = pgs.UpdateImage.Mask.TransparencyGroup;
				// The mask's TransparencyGroup is cleared only while the mask form is painted and
				// is then put back, leaving the mask object as it was.
				pgs.UpdateImage.Mask.TransparencyGroup = null;
				PdfToRasterRenderer_PaintFormXObject(pgs.UpdateImage.Mask.CosDictionary as PdfCosStream, maskState);
				pgs.UpdateImage.Mask.TransparencyGroup = maskGroup;

				pdfToRasterRenderer.EndSoftMask(pgs);
			}
		}

		/// <summary>
		/// Builds a GraphicPattern for a tiling pattern (PatternType 1, which is the default when
		/// the key is absent) and stores it on pgs as the stroke or fill pattern for later DrawPath
		/// or FillPath calls. Any other pattern type is ignored. Without a BBox the pattern is
		/// stored with no tile drawn.
		/// </summary>
		private void PdfToRasterRenderer_PaintPattern(PdfCosDictionary patternDictionary, PdfRenderingGraphicsState pgs, bool isStroke)
		{
			int patternType = (int)patternDictionary.GetKeyValueAsNumber(PdfNames.PatternType, 1d);
			if (patternType == 1)
			{
				PdfTilingPattern tilingPattern = null;
				int paintType = (int)patternDictionary.GetKeyValueAsNumber(PdfNames.PaintType, 1d);
				if (paintType == 1)
				{
					tilingPattern = new PdfColoredTilingPattern(1d, 1d);
				}
				else
				{
					tilingPattern = new PdfUncoloredTilingPattern(1d, 1d);
				}
				tilingPattern.PatternContainer = new PdfFormXObject(patternDictionary as PdfCosStream);

				GraphicPattern pattern = new GraphicPattern();
				pattern.XStep = patternDictionary.GetKeyValueAsNumber(PdfNames.XStep, 0d);
				pattern.YStep = patternDictionary.GetKeyValueAsNumber(PdfNames.YStep, 0d);
				pattern.Matrix = new PdfMatrix();

				// When /Matrix is absent, the identity matrix is used.
				double[] matrixValues = { 1d, 0d, 0d, 1d, 0d, 0d };
				PdfCosArray matrixArray = patternDictionary[PdfNames.Matrix] as PdfCosArray;
				if (matrixArray != null)
				{
					matrixValues = Control.SelectAssistant(matrixArray);
				}

				PdfMatrix patternMatrix = new PdfMatrix(matrixValues[0], matrixValues[1], matrixValues[2], matrixValues[3], matrixValues[4], matrixValues[5]);
				// Multiplying the identity by the pattern matrix leaves pattern.Matrix equal to
				// the pattern matrix.
				pattern.Matrix.Multiply(patternMatrix, false);

				// The tile is parsed in a fresh state whose CTM is the pattern matrix, not the
				// caller's CTM. BeginPattern then appends pageMatrix.
				PdfRenderingGraphicsState state = new PdfRenderingGraphicsState();
				state.CTM = new PdfMatrix(pattern.Matrix);

				PdfCosArray box = patternDictionary[PdfNames.BBox] as PdfCosArray;
				if (box != null)
				{
					double[] bbox = Control.SelectAssistant(box);
					if (bbox.Length >= 4)
					{
						pattern.Bbox = bbox;
						BeginPattern(pattern, state);

						NodeType parser = new NodeType(state);
						parser.Context = tilingPattern.PatternContainer;

						SubscribeToEvents(parser);

						parser.ParseContent((patternDictionary as PdfCosStream).DecodedStream, true, true);

						UnsubscribeFromEvents(parser);

						EndPattern(pattern);
					}
				}

				if (isStroke)
				{
					pgs.StrokePattern = pattern;
					return;
				}

				pgs.FillPattern = pattern;
			}
		}

		/// <summary>
		/// Draws the glyphs of a text run. Fonts whose SearchDialog equals
		/// DeploymentConverter.logAvailable are drawn from glyph content streams through
		/// PaintGlyphProcedures. All other glyphs are drawn from outline contours.
		/// </summary>
		private void PdfToRasterRenderer_PaintText(PdfRenderingGraphicsState pgs)
		{
			PdfMatrix ctm = new PdfMatrix(pgs.CTM);
			ctm.Multiply(pageMatrix, true);

			if (pgs.ExitMemory.FontProgram.Font.SearchDialog == DeploymentConverter.logAvailable)
			{
				PaintGlyphProcedures(pgs);
				pdfToRasterRenderer.RenderType3Glyph(pgs, ctm);

				return;
			}

			PdfMatrix glyphMatrix = null;

			for (int i = 0; i < pgs.RegisterCommand.Count; i++)
			{
				// Each glyph uses UpdateReference with its translation replaced by the glyph's
				// position.
				glyphMatrix = new PdfMatrix(pgs.UpdateReference);
				glyphMatrix.TX = pgs.RegisterCommand[i].X;
				glyphMatrix.TY = pgs.RegisterCommand[i].Y;

				for (int j = 0; j < pgs.RegisterCommand[i].VectorGlyph.SelectAssistant.Count; j++)
				{
					// Each contour is copied, transformed, given a move-to at the glyph origin,
					// and closed. FillPath and DrawPath then apply the CTM and pageMatrix
					// themselves.
					GraphicPath outlineContours = new GraphicPath(pgs.RegisterCommand[i].VectorGlyph.SelectAssistant[j]);
					outlineContours.Transform(glyphMatrix);
					outlineContours.InsertMoveTo(glyphMatrix.TX, glyphMatrix.TY);
					outlineContours.ClosePath();

					switch (pgs.TextRenderingMode)
					{
						case PdfTextRenderingMode.FillText:

							#region render filled glyph

							PdfToRasterRenderer_FillPath(outlineContours, pgs, PdfFillMode.NonZeroWinding, true);

							#endregion

							break;
						case PdfTextRenderingMode.StrokeText:

							#region render stroked glyph

							PdfToRasterRenderer_DrawPath(outlineContours, pgs);

							#endregion

							break;
						case PdfTextRenderingMode.FillThenStrokeText:

							#region render filled and stroked glyph

							PdfToRasterRenderer_FillPath(outlineContours, pgs, PdfFillMode.NonZeroWinding, true);
							PdfToRasterRenderer_DrawPath(outlineContours, pgs);

							#endregion

							break;
						// Rendering modes other than fill, stroke and fill-then-stroke draw
						// nothing here.
						default:
						break;
					}

				}
			}
		}

		#endregion
		
		#region core functionality

		/// <summary>
		/// Parses each Type 3 glyph's content stream with pageMatrix temporarily set to that
		/// glyph's matrix, so the handlers map glyph space straight to output. When the font
		/// dictionary lacks /Resources, the page's resources are written into it, and that change
		/// stays on the dictionary.
		/// </summary>
		private void PaintGlyphProcedures(PdfRenderingGraphicsState pgs)
		{
			PdfMatrix ctm = new PdfMatrix(pgs.CTM);
			ctm.Multiply(pageMatrix, true);

			PdfMatrix glyphMatrix = null;
			PdfMatrix savedPageMatrix = null;

			TemplateResolver font = pgs.ExitMemory.FontProgram.Font as TemplateResolver;
			PdfContentStreamContainer container = new PdfContentStreamContainer(pgs.FontDictionary as PdfCosDictionaryContainer);
			if (pgs.FontDictionary[PdfNames.Resources] == null)
			{
				pgs.FontDictionary[PdfNames.Resources] = pdfPage.CosDictionary[PdfNames.Resources];
			}

			for (int i = 0; i < pgs.RegisterCommand.Count; i++)
			{
				glyphMatrix = new PdfMatrix(pgs.UpdateReference);
				glyphMatrix.TX = pgs.RegisterCommand[i].X;
				glyphMatrix.TY = pgs.RegisterCommand[i].Y;

				PdfMatrix charMatrix = new PdfMatrix(glyphMatrix);
				charMatrix.Multiply(ctm, true);
				// Only the fractional part of the translation is kept, rounded down to a step of
				// 0.2. For example, a TX of 105.47 gives (0.47 + 0.001) * 5 = 2.355, which
				// truncates to 2, and 2 / 5 = 0.4.
				charMatrix.TX = (int)((charMatrix.TX - Math.Floor(charMatrix.TX) + 0.001) * 5d) / 5d;
				charMatrix.TY = (int)((charMatrix.TY - Math.Floor(charMatrix.TY) + 0.001) * 5d) / 5d;
				charMatrix.Multiply(font.FontMatrix);

				PdfStream glyphStream = font.GetGlyphStream(pgs.RegisterCommand[i].GlyphIndex);
				if (glyphStream != null)
				{
					// The position is reset again before parsing because BeginType3Glyph is given
					// the same stream.
					glyphStream.Position = 0;
					pdfToRasterRenderer.BeginType3Glyph(glyphStream, pgs, pageMatrix, charMatrix);

					// The saved matrix is restored after parsing so that later handlers use the
					// page transform again.
					savedPageMatrix = pageMatrix;
					pageMatrix = charMatrix;

					NodeType parser = new NodeType();
					parser.Context = container;

					SubscribeToEvents(parser);

					glyphStream.Position = 0;
					parser.ParseContent(glyphStream, true, true);

					UnsubscribeFromEvents(parser);

					pageMatrix = savedPageMatrix;
					pdfToRasterRenderer.EndType3Glyph(pgs.RegisterCommand[i]);
				}
			}
		}

		/// <summary>
		/// Builds a closed rectangle path through (bbox[0],bbox[1]), (bbox[2],bbox[1]),
		/// (bbox[2],bbox[3]) and (bbox[0],bbox[3]). The bbox needs at least four values.
		/// </summary>
		private GraphicPath CreateRectanglePath(double[] bbox)
		{
			GraphicPath path = new GraphicPath(new GraphicPathItem { ItemType = 0, Points = new double[] { bbox[0], bbox[1] } });
			path.AddItem(new GraphicPathItem { ItemType = 1, Points = new double[] { bbox[2], bbox[1] } });
			path.AddItem(new GraphicPathItem { ItemType = 1, Points = new double[] { bbox[2], bbox[3] } });
			path.AddItem(new GraphicPathItem { ItemType = 1, Points = new double[] { bbox[0], bbox[3] } });
			path.AddItem(new GraphicPathItem { ItemType = 5, Points = new double[0] });

			return path;
		}

		/// <summary>
		/// Starts a pattern tile with the tile state's CTM combined with pageMatrix.
		/// </summary>
		private void BeginPattern(GraphicPattern pattern, PdfRenderingGraphicsState pgs)
		{
			PdfMatrix ctm = new PdfMatrix(pgs.CTM);
			ctm.Multiply(pageMatrix, true);
			pdfToRasterRenderer.BeginPatternTile(pattern, pgs, ctm);
		}

		private void EndPattern(GraphicPattern pattern)
		{
			pdfToRasterRenderer.EndPatternTile(pattern);
		}

		/// <summary>
		/// Opens a transparency group with its bounds mapped to output space. The bounds are copied
		/// first so the caller's bbox array is not changed.
		/// </summary>
		private void BeginTransparencyGroup(double[] bbox, PdfRenderingGraphicsState pgs, PdfTransparencyGroup trGroup)
		{
			PdfMatrix ctm = new PdfMatrix(pgs.CTM);
			ctm.Multiply(pageMatrix, true);

			double[] pageBBox = new double[bbox.Length];
			Array.Copy(bbox, pageBBox, bbox.Length);
			PackageDesigner.TransformBounds(pageMatrix, pageBBox);

			pdfToRasterRenderer.BeginTransparencyGroup(pageBBox, pgs, ctm, trGroup);
		}

		private void EndTransparencyGroup()
		{
			pdfToRasterRenderer.EndTransparencyGroup();
		}

		/// <summary>
		/// Opens the group used for a non-Normal blend mode or a soft mask, working on a copy of
		/// the bbox mapped through pageMatrix.
		/// </summary>
		private void BeginClipping(double[] bbox, PdfRenderingGraphicsState pgs)
		{
			double[] pageBBox = new double[bbox.Length];
			Array.Copy(bbox, pageBBox, bbox.Length);
			PackageDesigner.TransformBounds(pageMatrix, pageBBox);

			pdfToRasterRenderer.BeginTransparencyGroupOrMask(pageBBox, pgs);
		}

		/// <summary>
		/// Closes the group that BeginClipping opened.
		/// </summary>
		private void EndClipping(PdfRenderingGraphicsState pgs)
		{
			pdfToRasterRenderer.EndTransparencyGroupOrMask(pgs);
		}

		#endregion
	}
}

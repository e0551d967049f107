/*
 * Defines the operations a renderer exposes for drawing a page onto a PdfRenderingSurface: setup
 * and release, path stroking, filling and clipping, shading fills, drawing images, image masks and
 * masked images, pattern tiles, soft masks, groups and Type 3 text. Most drawing members take a
 * PdfRenderNode with a rendering matrix. The image members that also take an image matrix come in
 * Scale and Render pairs whose GraphicImage output and input types match. Begin and End members
 * are declared in pairs for pattern tiles, soft masks, groups, transparency groups and Type 3
 * glyphs.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Rendering.Core
{
	/// <exclude />
	public interface IGraphicRenderer
	{
		/// <summary>
		/// Receives the target surface, the page box, a rotation, separate horizontal and vertical
		/// scale factors, and a flag for snapping rectangles to the grid.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		void Init(PdfRenderingSurface renderingSurface, PdfStandardRectangle pageBox, int rotation, double sx, double sy, bool snapRectanglesToGrid);

		[EditorBrowsable(EditorBrowsableState.Never)]
		void Release();

		/// <summary>
		/// Unlike the drawing members, this takes a path and a PdfGraphicsState directly instead of
		/// a PdfRenderNode, and returns the bounds as a double array.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		double[] ComputePathBounds(GraphicPath path, PdfGraphicsState gs, PdfMatrix renderingMatrix, bool isStroke);

		[EditorBrowsable(EditorBrowsableState.Never)]
		void StrokePath(PdfRenderNode node, PdfMatrix renderingMatrix);

		[EditorBrowsable(EditorBrowsableState.Never)]
		void ClipStrokePath(PdfRenderNode node, PdfMatrix renderingMatrix);

		[EditorBrowsable(EditorBrowsableState.Never)]
		void FillPath(PdfRenderNode node, PdfMatrix renderingMatrix);

		[EditorBrowsable(EditorBrowsableState.Never)]
		void ClipPath(PdfRenderNode node, PdfMatrix renderingMatrix);

		[EditorBrowsable(EditorBrowsableState.Never)]
		void ApplyClipPath();

		[EditorBrowsable(EditorBrowsableState.Never)]
		void FillShading(PdfRenderNode node, PdfMatrix renderingMatrix);

		/// <summary>
		/// Its GraphicImage result has the type RenderImage accepts, so a caller can scale once and
		/// pass the result on; the clip mask and image mask members pair the same way.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		GraphicImage ScaleImage(PdfRenderNode node, PdfMatrix renderingMatrix, PdfMatrix imageMatrix);

		[EditorBrowsable(EditorBrowsableState.Never)]
		void RenderImage(PdfRenderNode node, GraphicImage img, PdfMatrix renderingMatrix, PdfMatrix imageMatrix);

		[EditorBrowsable(EditorBrowsableState.Never)]
		void FillImage(PdfRenderNode node, PdfMatrix renderingMatrix);

		[EditorBrowsable(EditorBrowsableState.Never)]
		GraphicImage ScaleClipImageMask(PdfRenderNode node, PdfMatrix renderingMatrix, PdfMatrix imageMatrix);

		[EditorBrowsable(EditorBrowsableState.Never)]
		void RenderClipImageMask(PdfRenderNode node, GraphicImage imgMask, PdfMatrix renderingMatrix, PdfMatrix imageMatrix);

		[EditorBrowsable(EditorBrowsableState.Never)]
		void ClipImageMask(PdfRenderNode node, PdfMatrix renderingMatrix);

		[EditorBrowsable(EditorBrowsableState.Never)]
		void RenderImageWithMask(PdfRenderNode node, GraphicImage image, GraphicImage mask, PdfMatrix renderingMatrix, PdfMatrix imageMatrix);

		[EditorBrowsable(EditorBrowsableState.Never)]
		void FillImageWithMask(PdfRenderNode node, PdfMatrix renderingMatrix);

		[EditorBrowsable(EditorBrowsableState.Never)]
		GraphicImage ScaleImageMask(PdfRenderNode node, PdfMatrix renderingMatrix, PdfMatrix imageMatrix);

		[EditorBrowsable(EditorBrowsableState.Never)]
		void RenderImageMask(PdfRenderNode node, GraphicImage img, PdfMatrix renderingMatrix, PdfMatrix imageMatrix);

		[EditorBrowsable(EditorBrowsableState.Never)]
		void FillImageMask(PdfRenderNode node, PdfMatrix renderingMatrix);

		[EditorBrowsable(EditorBrowsableState.Never)]
		void BeginPatternTile(PdfRenderNode node, PdfMatrix renderingMatrix);

		/// <summary>
		/// EndPatternTile and RenderPattern both receive a Dictionary&lt;object, object&gt;
		/// rendering cache, so entries one stores can be read by the other when the caller passes
		/// the same instance.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		void EndPatternTile(PdfRenderNode node, Dictionary<object, object> renderingCache);

		[EditorBrowsable(EditorBrowsableState.Never)]
		void RenderPattern(PdfRenderNode node, PdfMatrix renderingMatrix, Dictionary<object, object> renderingCache);

		[EditorBrowsable(EditorBrowsableState.Never)]
		void BeginSoftMask(PdfRenderNode node, double sx, double sy);

		[EditorBrowsable(EditorBrowsableState.Never)]
		void EndSoftMask(PdfRenderNode node);

		[EditorBrowsable(EditorBrowsableState.Never)]
		void BeginGroup(PdfRenderNode node, double sx, double sy);

		/// <summary>
		/// The overloads taking a bbox, soft mask and blend mode, with or without scale factors,
		/// need no PdfRenderNode; EndGroup takes the same soft mask and blend mode types.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		void BeginGroup(double[] bbox, GraphicSoftMask softMask, PdfBlendMode blendMode);

		[EditorBrowsable(EditorBrowsableState.Never)]
		void BeginGroup(double[] bbox, GraphicSoftMask softMask, PdfBlendMode blendMode, double sx, double sy);

		[EditorBrowsable(EditorBrowsableState.Never)]
		void EndGroup(GraphicSoftMask softMask, PdfBlendMode blendMode);

		[EditorBrowsable(EditorBrowsableState.Never)]
		void BeginTransparencyGroup(PdfRenderNode node, double sx, double sy);

		[EditorBrowsable(EditorBrowsableState.Never)]
		void EndTransparencyGroup(PdfRenderNode node);

		/// <summary>
		/// This is the only member without EditorBrowsableState.Never, so unlike the others it
		/// still shows in IntelliSense for code outside this assembly.
		/// </summary>
		void RenderType3Text(PdfRenderNode node, PdfMatrix renderingMatrix);

		/// <summary>
		/// Unlike the other Begin members, this returns an int.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		int BeginType3Glyph(PdfRenderNode node, double sx, double sy);

		[EditorBrowsable(EditorBrowsableState.Never)]
		void EndType3Glyph(PdfRenderNode node);
	}
}

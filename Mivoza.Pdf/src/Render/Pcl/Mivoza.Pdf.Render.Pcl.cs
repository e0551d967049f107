/*
 * Records drawing operations as a singly linked list of PdfRenderNode objects, which a renderer
 * can later walk from RootNode. Each recording method builds one node tagged with a
 * PdfRenderCommand, fills it from the passed graphics state and matrices, then links it after
 * currentNode and moves currentNode to it, so nodes stay in call order. Begin/End pairs (clips,
 * pattern tiles, soft masks, groups, Type 3 glyphs) produce separate marker nodes, and the
 * soft-mask and group-or-mask methods append only under conditions read from the state.
 * GetPathBoundingBox and ProcessContent measure geometry and never touch the list.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Images;
using Mivoza.Pdf.Rendering;
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Rendering.Core.Fonts;

namespace Mivoza.Pdf.Render.Pcl
{
/// <summary>
/// Accumulates render nodes; the list only grows, and nothing here removes or reorders nodes.
/// </summary>
internal class DialogStream
{
	/// <summary>
	/// Tail of the list: every append sets currentNode.Next and then advances currentNode, so the
	/// next call links after the newest node.
	/// </summary>
	private PdfRenderNode currentNode;
	/// <summary>
	/// Head of the list, created once with command None and never replaced, so the list is never
	/// empty and appends never need a null check.
	/// </summary>
	private PdfRenderNode rootNode;
	
	internal DialogStream()
	{
		this.rootNode = new PdfRenderNode(PdfRenderCommand.None);
		this.rootNode.RenderingMatrix = new PdfMatrix();
		this.currentNode = this.rootNode;
	}
	
	internal PdfRenderNode RootNode
	{
		get
		{
			return this.rootNode;
		}
	}

	/// <summary>
	/// Measures a path's bounds without recording a node, using a fresh default matrix. When stroke
	/// is false, graphicsState is not read at all.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public double[] GetPathBoundingBox(GraphicPath path, PdfGraphicsState graphicsState, bool stroke)
	{
		BoundingBox boundingBox = null;
		PdfMatrix renderingMatrix = new PdfMatrix();
		// The scale of the matrix drives both tolerances below; for example, a scale of 2 gives a
		// flatness of 0.3 / 2 = 0.15.
		double maxZ = PackageDesigner.GetScale(renderingMatrix);
		double flatness = 0.3 / maxZ;
		DiskResolver boundingBoxCalculator = new DiskResolver();
		// The calculator is given this starting box before any geometry is added, and the path is
		// then added in one of three ways.
		boundingBoxCalculator.ShowStream(new BoundingBox(1, 1, -1, -1));
		if (!stroke)
		{
			boundingBoxCalculator.AttachView(path.Start, renderingMatrix, flatness);
		}
		else
		{
			double lineWidth = graphicsState.LineWidth;
			// Enforces a minimum stroke width at this scale. With scale 2 and width 0.1, the
			// scaled width 0.2 is below 0.3, so the width becomes 1 / 2 = 0.5, which scales to 1.
			if (maxZ * lineWidth < 0.3)
			{
				lineWidth = (1.0 / maxZ);
			}
			// Null and zero-length dash arrays both take the solid-stroke branch.
			if (graphicsState.DashPattern != null && graphicsState.DashPattern.Length > 0)
			{
				boundingBoxCalculator.PrintActivator(path.Start, graphicsState, renderingMatrix, flatness, lineWidth);
			}
			else
			{
				boundingBoxCalculator.CopyAddin(path.Start, graphicsState, renderingMatrix, flatness, lineWidth);
			}
		}
		// ReduceStub runs before ReduceConfig is read, so the returned box reflects all the
		// geometry added above.
		boundingBoxCalculator.ReduceStub();
		boundingBox = boundingBoxCalculator.ReduceConfig;
		
		return boundingBox.ToArray();
	}
	
	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
	public void StrokePath(GraphicPath path, PdfRenderingGraphicsState graphicsState, PdfMatrix renderingMatrix)
	{
		// Stroke nodes take the stroke color space, color, alpha and pattern; renderingMatrix is
		// stored on the node and also as the stroke context's Ctm.
		PdfRenderNode node = new PdfRenderNode(PdfRenderCommand.StrokePath);
		node.DisplayItem = path;
		node.CTM = new PdfMatrix(graphicsState.CTM);
		node.RenderingMatrix = renderingMatrix;
		node.ColorSpace = graphicsState.StrokeColorSpace;
		node.Color = graphicsState.StrokeColor;
		node.Alpha = graphicsState.StrokeAlpha;
		node.Pattern = graphicsState.StrokePattern;
		
		// The stroke context takes the line style from the state, while Sn, Bn, IsDot, Toggle,
		// Offset and Phase start at zero or false for each node.
		node.StrokeCtx = new StrokeContext();
		node.StrokeCtx.Ctm = renderingMatrix;
		node.StrokeCtx.LineJoin = graphicsState.LineJoin;
		node.StrokeCtx.LineCap = graphicsState.LineCap;
		node.StrokeCtx.LineWidth = graphicsState.LineWidth;
		node.StrokeCtx.MiterLimit = graphicsState.MiterLimit;
		node.StrokeCtx.Sn = 0;
		node.StrokeCtx.Bn = 0;
		node.StrokeCtx.IsDot = false;
		node.StrokeCtx.DashPattern = graphicsState.DashPattern;
		node.StrokeCtx.DashPhase = graphicsState.DashPhase;
		node.StrokeCtx.Toggle = false;
		node.StrokeCtx.Offset = 0;
		node.StrokeCtx.Phase = 0.0;
		node.BlendMode = graphicsState.BlendMode;
		// UpdateImage from the state becomes the node's soft mask; it may be null.
		node.SoftMask = graphicsState.UpdateImage;

		this.currentNode.Next = node;
		this.currentNode = node;
	}

	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
	public void FillPath(GraphicPath path, PdfRenderingGraphicsState graphicsState, PdfMatrix renderingMatrix, PdfFillMode fillMode, bool useEvenOddFillRule)
	{
		// Fill nodes take the fill color space, color, alpha and pattern instead of the stroke
		// ones.
		PdfRenderNode node = new PdfRenderNode(PdfRenderCommand.FillPath);
		node.DisplayItem = path;
		node.CTM = new PdfMatrix(graphicsState.CTM);
		node.RenderingMatrix = renderingMatrix;
		node.ColorSpace = graphicsState.FillColorSpace;
		node.Color = graphicsState.FillColor;
		node.Alpha = graphicsState.FillAlpha;
		node.Pattern = graphicsState.FillPattern;
		node.BlendMode = graphicsState.BlendMode;
		node.SoftMask = graphicsState.UpdateImage;
		// Flags is a bit set: 1 marks even-odd filling and 2 marks Clip mode. For example,
		// even-odd with PdfFillMode.Clip gives 1 + 2 = 3.
		node.Flags = 0;
		if(useEvenOddFillRule)
		{
			node.Flags += 1;
		}
		if(fillMode == PdfFillMode.Clip)
		{
			node.Flags += 2;
		}
		
		this.currentNode.Next = node;
		this.currentNode = node;		
	}
	
	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
	public void ClipPath(GraphicPath path, PdfRenderingGraphicsState graphicsState, PdfMatrix renderingMatrix, PdfFillMode fillMode)
	{
		// Raises ClipDepth on the caller's state object, so the change is visible after the call.
		// EndClip does not lower it.
		graphicsState.ClipDepth++;
		
		PdfRenderNode node = new PdfRenderNode(PdfRenderCommand.ClipPath);
		node.DisplayItem = path;
		node.CTM = new PdfMatrix(graphicsState.CTM);
		node.RenderingMatrix = renderingMatrix;
		node.ColorSpace = graphicsState.FillColorSpace;
		node.Color = graphicsState.FillColor;
		node.Alpha = graphicsState.FillAlpha;
		node.BlendMode = graphicsState.BlendMode;
		node.SoftMask = graphicsState.UpdateImage;
		// A clip node can carry only bit 2; there is no even-odd parameter here, and Pattern stays
		// unset.
		node.Flags = 0;
		if(fillMode == PdfFillMode.Clip)
		{
			node.Flags += 2;
		}
		
		this.currentNode.Next = node;
		this.currentNode = node;		
	}
	
	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
	public void ClipStrokePath(GraphicPath path, PdfRenderingGraphicsState graphicsState, PdfMatrix renderingMatrix)
	{
		// Same ClipDepth bookkeeping as ClipPath, but the clip area comes from the stroked
		// outline, so a full stroke context is recorded.
		graphicsState.ClipDepth++;
		PdfRenderNode node = new PdfRenderNode(PdfRenderCommand.ClipStrokePath);
		node.DisplayItem = path;
		node.CTM = new PdfMatrix(graphicsState.CTM);
		node.RenderingMatrix = renderingMatrix;
		node.ColorSpace = graphicsState.StrokeColorSpace;
		node.Color = graphicsState.StrokeColor;
		node.Alpha = graphicsState.StrokeAlpha;
		
		node.StrokeCtx = new StrokeContext();
		node.StrokeCtx.Ctm = renderingMatrix;
		node.StrokeCtx.LineJoin = graphicsState.LineJoin;
		node.StrokeCtx.LineCap = graphicsState.LineCap;
		node.StrokeCtx.LineWidth = graphicsState.LineWidth;
		node.StrokeCtx.MiterLimit = graphicsState.MiterLimit;
		node.StrokeCtx.Sn = 0;
		node.StrokeCtx.Bn = 0;
		node.StrokeCtx.IsDot = false;
		node.StrokeCtx.DashPattern = graphicsState.DashPattern;
		node.StrokeCtx.DashPhase = graphicsState.DashPhase;
		node.StrokeCtx.Toggle = false;
		node.StrokeCtx.Offset = 0;
		node.StrokeCtx.Phase = 0.0;
		node.BlendMode = graphicsState.BlendMode;
		node.SoftMask = graphicsState.UpdateImage;

		this.currentNode.Next = node;
		this.currentNode = node;		
	}

	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
	public void EndClip()
	{
		// Marker node that closes a clip. It carries only a default matrix, because the renderer
		// needs no geometry to close the clip.
		PdfRenderNode node = new PdfRenderNode(PdfRenderCommand.EndClip);
		node.RenderingMatrix = new PdfMatrix();
		this.currentNode.Next = node;
		this.currentNode = node;
	}

	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
	public void FillShading(GraphicShading shading, PdfRenderingGraphicsState graphicsState, PdfMatrix renderingMatrix, bool isPatternShading)
	{
		// Shading nodes carry no color or color space, because the shading object itself supplies
		// the colors.
		PdfRenderNode node = new PdfRenderNode(PdfRenderCommand.FillShading);
		node.DisplayItem = shading;
		node.CTM = new PdfMatrix(graphicsState.CTM);
		node.RenderingMatrix = renderingMatrix;
		node.Alpha = graphicsState.FillAlpha;
		node.BlendMode = graphicsState.BlendMode;
		node.SoftMask = graphicsState.UpdateImage;
		// Flags is still 0 from the constructor, so a pattern shading ends with exactly bit 4 set.
		if(isPatternShading)
		{
			node.Flags += 4;
		}
		this.currentNode.Next = node;
		this.currentNode = node;				
	}
		
	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
	public void FillImage(GraphicImage image, PdfRenderingGraphicsState graphicsState)
	{
		PdfRenderNode node = new PdfRenderNode(PdfRenderCommand.FillImage);
		node.DisplayItem = image;
		node.CTM = new PdfMatrix(graphicsState.CTM);
		// Image nodes have no renderingMatrix parameter; both matrices are built from the CTM.
		node.RenderingMatrix = new PdfMatrix(graphicsState.CTM);
		node.Alpha = graphicsState.FillAlpha;
		node.BlendMode = graphicsState.BlendMode;
		node.SoftMask = graphicsState.UpdateImage;
		this.currentNode.Next = node;
		this.currentNode = node;				
	}
	
	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
	public void ClipImageMask(GraphicImage imageMask, PdfRenderingGraphicsState graphicsState)
	{
		// Records a clip by an image mask; it does not change ClipDepth, unlike ClipPath and
		// ClipStrokePath.
		PdfRenderNode node = new PdfRenderNode(PdfRenderCommand.ClipImageMask);
		node.DisplayItem = imageMask;
		node.CTM = new PdfMatrix(graphicsState.CTM);
		node.RenderingMatrix = new PdfMatrix(graphicsState.CTM);
		node.Alpha = graphicsState.FillAlpha;
		node.BlendMode = graphicsState.BlendMode;
		node.SoftMask = graphicsState.UpdateImage;
		this.currentNode.Next = node;
		this.currentNode = node;				
	}
	
	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
	public void FillImageWithMask(GraphicImage image, PdfRenderingGraphicsState graphicsState)
	{
		PdfRenderNode node = new PdfRenderNode(PdfRenderCommand.FillImageWithMask);
		node.DisplayItem = image;
		node.CTM = new PdfMatrix(graphicsState.CTM);
		node.RenderingMatrix = new PdfMatrix(graphicsState.CTM);
		node.Alpha = graphicsState.FillAlpha;
		node.BlendMode = graphicsState.BlendMode;
		node.SoftMask = graphicsState.UpdateImage;
		this.currentNode.Next = node;
		this.currentNode = node;				
	}
	
	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
	public void FillImageMask(GraphicImage imageMask, PdfRenderingGraphicsState graphicsState)
	{
		PdfRenderNode node = new PdfRenderNode(PdfRenderCommand.FillImageMask);
		node.DisplayItem = imageMask;
		node.CTM = new PdfMatrix(graphicsState.CTM);
		node.RenderingMatrix = new PdfMatrix(graphicsState.CTM);
		// Image masks paint in the current fill color, so only this image method records fill
		// color space, color and pattern.
		node.ColorSpace = graphicsState.FillColorSpace;
		node.Color = graphicsState.FillColor;
		node.Alpha = graphicsState.FillAlpha;
		node.Pattern = graphicsState.FillPattern;
		node.BlendMode = graphicsState.BlendMode;
		node.SoftMask = graphicsState.UpdateImage;
		this.currentNode.Next = node;
		this.currentNode = node;		
	}
	
	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
	public void BeginPatternTile(GraphicPattern tilingPattern, PdfRenderingGraphicsState graphicsState, PdfMatrix renderingMatrix)
	{
		// Opens a tiling-pattern section; EndPatternTile must follow with the same pattern to
		// close it.
		PdfRenderNode node = new PdfRenderNode(PdfRenderCommand.BeginPatternTile);
		node.DisplayItem = tilingPattern;
		node.CTM = new PdfMatrix(graphicsState.CTM);
		node.RenderingMatrix = renderingMatrix;
		this.currentNode.Next = node;
		this.currentNode = node;
	}
	
	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
	public void EndPatternTile(GraphicPattern tilingPattern)
	{
		PdfRenderNode node = new PdfRenderNode(PdfRenderCommand.EndPatternTile);
		node.RenderingMatrix = new PdfMatrix();
		node.DisplayItem = tilingPattern;
		node.CTM = new PdfMatrix();
		this.currentNode.Next = node;
		this.currentNode = node;
	}
	
	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
	public void RenderPattern(GraphicPath path, PdfRenderingGraphicsState graphicsState, PdfMatrix renderingMatrix, bool isStroke)
	{
		PdfRenderNode node = new PdfRenderNode(PdfRenderCommand.RenderPattern);
		// DisplayItem is a pair, [path, pattern], where the pattern is chosen from the stroke or
		// fill slot by isStroke.
		node.DisplayItem = new object[] {path, isStroke ? graphicsState.StrokePattern : graphicsState.FillPattern};
		node.RenderingMatrix = renderingMatrix;
		node.CTM = new PdfMatrix(graphicsState.CTM);
		// Bit 8 marks a stroked pattern, and 0 marks a filled one.
		node.Flags = isStroke ? 8u : 0u;
		
		// Only the line width and miter limit are recorded, which is enough to size a stroked
		// outline for the pattern.
		node.StrokeCtx = new StrokeContext();
		node.StrokeCtx.LineWidth = graphicsState.LineWidth;
		node.StrokeCtx.MiterLimit = graphicsState.MiterLimit;
		
		this.currentNode.Next = node;
		this.currentNode = node;		
	}
	
	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
	public void BeginSoftMask(double[] bBox, PdfRenderingGraphicsState graphicsState)
	{
		// Without a soft mask in the state, no node is added. EndSoftMask uses the same test, so
		// the pair stays matched only if UpdateImage does not change between the two calls.
		if(graphicsState.UpdateImage != null)
		{
			PdfRenderNode node = new PdfRenderNode(PdfRenderCommand.BeginSoftMask);
			node.RenderingMatrix = new PdfMatrix();
			// DisplayItem pairs the soft mask with the bounding box it covers.
			node.DisplayItem = new object[] {graphicsState.UpdateImage, bBox};
			node.CTM = new PdfMatrix(graphicsState.CTM);
			this.currentNode.Next = node;
			this.currentNode = node;
		}		
	}
	
	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
	public void EndSoftMask(PdfRenderingGraphicsState graphicsState)
	{
		if(graphicsState.UpdateImage != null)
		{
			PdfRenderNode node = new PdfRenderNode(PdfRenderCommand.EndSoftMask);
			node.RenderingMatrix = new PdfMatrix();
			node.DisplayItem = graphicsState.UpdateImage;
			node.CTM = new PdfMatrix(graphicsState.CTM);
			this.currentNode.Next = node;
			this.currentNode = node;
		}
	}
	
	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
	public void BeginTransparencyGroupOrMask(double[] bBox, PdfRenderingGraphicsState graphicsState)
	{
		// The node is always built but is appended only when the state has a soft mask or a blend
		// mode other than Normal and Compatible. For example, Multiply with no mask still appends
		// the node.
		bool createNode = false;
		PdfRenderNode node = new PdfRenderNode(PdfRenderCommand.BeginGroup);
		node.RenderingMatrix = new PdfMatrix();
		node.CTM = new PdfMatrix(graphicsState.CTM);
		node.DisplayItem = bBox;
		if(graphicsState.UpdateImage != null)
		{
			node.SoftMask = graphicsState.UpdateImage;
			createNode = true;
		}
		// Normal and Compatible need no separate group, so they are treated alike.
		if(graphicsState.BlendMode != PdfBlendMode.Normal && graphicsState.BlendMode != PdfBlendMode.Compatible)
		{
			node.BlendMode = graphicsState.BlendMode;
			createNode = true;
		}
		if(createNode)
		{
			this.currentNode.Next = node;
			this.currentNode = node;
		}
	}
	
	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
	public void EndTransparencyGroupOrMask(PdfRenderingGraphicsState graphicsState)
	{
		// Mirrors the Begin method's test, so a skipped Begin normally pairs with a skipped End
		// when the state is unchanged.
		bool createNode = false;
		PdfRenderNode node = new PdfRenderNode(PdfRenderCommand.EndGroup);
		node.RenderingMatrix = new PdfMatrix();
		node.CTM = new PdfMatrix(graphicsState.CTM);
		if(graphicsState.UpdateImage != null)
		{
			node.SoftMask = graphicsState.UpdateImage;
			createNode = true;
		}
		if(graphicsState.BlendMode != PdfBlendMode.Normal && graphicsState.BlendMode != PdfBlendMode.Compatible)
		{
			node.BlendMode = graphicsState.BlendMode;
			createNode = true;
		}
		if(createNode)
		{
			this.currentNode.Next = node;
			this.currentNode = node;
		}
	}
	
	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
	public void BeginTransparencyGroup(double[] bBox, PdfRenderingGraphicsState graphicsState, PdfMatrix gctm, PdfTransparencyGroup transparencyGroup)
	{
		// DisplayItem pairs the group with its bounding box, and gctm becomes the node's rendering
		// matrix.
		PdfRenderNode node = new PdfRenderNode(PdfRenderCommand.BeginTransparencyGroup);
		node.DisplayItem = new object[] {transparencyGroup, bBox};
		node.RenderingMatrix = gctm;
		node.CTM = new PdfMatrix(graphicsState.CTM);
		// The fill alpha is captured on the group node before the state is reset below.
		node.Alpha = graphicsState.FillAlpha;
		this.currentNode.Next = node;
		this.currentNode = node;
		// After appending, resets the caller's alpha and blend mode, so nodes recorded inside the
		// group are not given the group's opacity and blending a second time. The change persists
		// on the state object.
		graphicsState.FillAlpha = 1.0;
		graphicsState.StrokeAlpha = 1.0;
		graphicsState.BlendMode = PdfBlendMode.Normal;
	}
	
	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
	public void EndTransparencyGroup()
	{
		// Closes a transparency group with default matrices and no payload.
		PdfRenderNode node = new PdfRenderNode(PdfRenderCommand.EndTransparencyGroup);
		node.RenderingMatrix = new PdfMatrix();
		node.CTM = new PdfMatrix();
		this.currentNode.Next = node;
		this.currentNode = node;
	}
	
	public void RenderType3Glyph(PdfRenderingGraphicsState graphicsState, PdfMatrix inverseLineMatrix)
	{
		// Records a Type 3 text run whose DisplayItem is a triple: the font of the current font
		// program, then RegisterCommand and UpdateReference from the state.
		PdfRenderNode node = new PdfRenderNode(PdfRenderCommand.RenderType3Text);
		node.RenderingMatrix = inverseLineMatrix;
		node.CTM = new PdfMatrix(graphicsState.CTM);
		// Reads through ExitMemory.FontProgram, so these must be set on the state before this
		// call.
		node.DisplayItem = new object[] { graphicsState.ExitMemory.FontProgram.Font, graphicsState.RegisterCommand, graphicsState.UpdateReference };
		node.ColorSpace = graphicsState.FillColorSpace;
		node.Color = graphicsState.FillColor;
		node.Alpha = graphicsState.FillAlpha;
		this.currentNode.Next = node;
		this.currentNode = node;
	}

	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
	public int BeginType3Glyph(PdfStream type3GlyphStream, PdfRenderingGraphicsState graphicsState, PdfMatrix initialTm, PdfMatrix initialLm)
	{
		// DisplayItem holds the glyph's content stream, the font dictionary and the initial line
		// matrix, while initialTm becomes the rendering matrix.
		PdfRenderNode node = new PdfRenderNode(PdfRenderCommand.BeginType3Glyph);
		node.RenderingMatrix = initialTm;
		node.CTM = new PdfMatrix(graphicsState.CTM);
		node.DisplayItem = new object[] {type3GlyphStream, graphicsState.FontDictionary, initialLm};
		node.ColorSpace = graphicsState.FillColorSpace;
		node.Color = graphicsState.FillColor;
		node.Alpha = graphicsState.FillAlpha;
		this.currentNode.Next = node;
		this.currentNode = node;	
		// The return value is a constant 0 on every call.
		return 0;
	}
	
	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
	public void EndType3Glyph(GlyphDisplayContext glyphContext)
	{
		// Closes a Type 3 glyph, passing the glyph context to the renderer as DisplayItem.
		PdfRenderNode node = new PdfRenderNode(PdfRenderCommand.EndType3Glyph);
		node.RenderingMatrix = new PdfMatrix();
		node.CTM = new PdfMatrix();
		node.DisplayItem = glyphContext;
		this.currentNode.Next = node;
		this.currentNode = node;		
	}
	
	/// <summary>
	/// Computes the bounds of a content stream by attaching the bounding-box handlers to the
	/// parser's paint events for the duration of one parse.
	/// </summary>
	private BoundingBox ProcessContent(PdfContentStreamContainer contentContainer, PdfStream contentStream, PdfMatrix matrix)
	{
		DomainEventArgs boundingBoxCalculator = new DomainEventArgs(matrix);
		NodeType contentStreamParser = new NodeType();
		contentStreamParser.Context = contentContainer;
		contentStreamParser.strokePath += boundingBoxCalculator.PrintReference;
		contentStreamParser.fillPath += boundingBoxCalculator.ReduceConfig;
		contentStreamParser.clipPath += boundingBoxCalculator.SearchControl;
		contentStreamParser.endClip += boundingBoxCalculator.ShowStream;
		contentStreamParser.paintShading += boundingBoxCalculator.ReduceStub;
		contentStreamParser.paintImage += boundingBoxCalculator.ConnectSelection;
		contentStreamParser.paintMaskedImage += boundingBoxCalculator.TestNetwork;
		contentStreamParser.paintImageMask += boundingBoxCalculator.ClearFile;
		contentStreamParser.paintFormXObject += boundingBoxCalculator.AttachView;
		contentStreamParser.paintPattern += boundingBoxCalculator.CopyAddin;
		contentStreamParser.paintText += boundingBoxCalculator.PrintActivator;
		// The parse runs with both flags true and fires the subscribed handlers synchronously as
		// operators are read.
		contentStreamParser.ParseContent(contentStream, true, true);
		// Every handler is detached in the same order it was attached, so the parser keeps no
		// references to the calculator after this call.
		contentStreamParser.strokePath -= boundingBoxCalculator.PrintReference;
		contentStreamParser.fillPath -= boundingBoxCalculator.ReduceConfig;
		contentStreamParser.clipPath -= boundingBoxCalculator.SearchControl;
		contentStreamParser.endClip -= boundingBoxCalculator.ShowStream;
		contentStreamParser.paintShading -= boundingBoxCalculator.ReduceStub;
		contentStreamParser.paintImage -= boundingBoxCalculator.ConnectSelection;
		contentStreamParser.paintMaskedImage -= boundingBoxCalculator.TestNetwork;
		contentStreamParser.paintImageMask -= boundingBoxCalculator.ClearFile;
		contentStreamParser.paintFormXObject -= boundingBoxCalculator.AttachView;
		contentStreamParser.paintPattern -= boundingBoxCalculator.CopyAddin;
		contentStreamParser.paintText -= boundingBoxCalculator.PrintActivator;
		// The bounds are read after the parse, so they include every painted element the handlers
		// saw.
		return boundingBoxCalculator.FreeEditor;
	}
}
}

namespace Mivoza.Pdf.Rendering.Core
{
	/// <summary>
	/// One recorded drawing operation and the link to the next. The debugger shows only the
	/// command.
	/// </summary>
	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
	[DebuggerDisplay("{Command}")]
	public class PdfRenderNode
	{
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public PdfRenderCommand Command;
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public object DisplayItem;
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public PdfMatrix RenderingMatrix;
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public PdfMatrix CTM;
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public PdfColorSpace ColorSpace;
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public double[] Color;
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public double Alpha;
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public GraphicPattern Pattern;
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public StrokeContext StrokeCtx;
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public PdfBlendMode BlendMode;
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public GraphicSoftMask SoftMask;
		/// <summary>
		/// Bit set written by DialogStream: 1 for even-odd, 2 for Clip mode, 4 for pattern shading
		/// and 8 for a stroked pattern.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public uint Flags;
		
		/// <summary>
		/// Next operation in recording order; it is null on the current tail.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public PdfRenderNode Next;		
		
		/// <summary>
		/// Sets only the command and Flags; every other field keeps its default until the recording
		/// method fills it.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public PdfRenderNode(PdfRenderCommand command)
		{
			this.Command = command;
			this.Flags = 0;
		}
		
		/// <summary>
		/// Assigns each field from source directly, but leaves Next unset, so the new node starts
		/// outside any list.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public PdfRenderNode(PdfRenderNode source)
		{
			this.Command = source.Command;
			this.DisplayItem = source.DisplayItem;
			this.RenderingMatrix = source.RenderingMatrix;
			this.CTM = source.CTM;
			this.ColorSpace = source.ColorSpace;
			this.Color = source.Color;
			this.Alpha = source.Alpha;
			this.Pattern = source.Pattern;
			this.StrokeCtx = source.StrokeCtx;
			this.BlendMode = source.BlendMode;
			this.SoftMask = source.SoftMask;
			this.Flags = source.Flags;
		}
	}
}

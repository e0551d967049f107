/*
 * Extends the base graphics state with data used only in rendering: stroke and fill patterns, a
 * soft mask, a command type, glyph contexts and two matrices. A stroke or fill is painted either
 * by a colour or by a pattern. Setting a colour clears the matching pattern, and setting a pattern
 * clears the colour, so after any setter runs at most one of the two is non-null. The copy
 * constructor carries the patterns, soft mask, command type, AllocateNode and UpdateReference into
 * the new state. The new state gets its own glyph-context list, and FreePackage starts fresh.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Render.Pcl;
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Rendering.Core.Fonts;

namespace Mivoza.Pdf.Rendering
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class PdfRenderingGraphicsState : PdfGraphicsState
	{
		private GraphicPattern _strokePattern;
		private GraphicPattern _fillPattern;
		private GraphicSoftMask _softMask;
		private bool _allocateNode;
		private CommandType _commandType;
		private List<GlyphDisplayContext> _glyphContexts;
		private PdfMatrix _primaryMatrix;
		private PdfMatrix _secondaryMatrix;

		internal PdfRenderingGraphicsState()
		{
			_glyphContexts = new List<GlyphDisplayContext>();
			_primaryMatrix = new PdfMatrix();
			_secondaryMatrix = new PdfMatrix();

			_allocateNode = false;
		}

		internal PdfRenderingGraphicsState(PdfRenderingGraphicsState source)
			: base(source)
		{
			_strokePattern = source.StrokePattern;
			_fillPattern = source.FillPattern;

			_commandType = source._commandType;

			// The new list holds the same elements, so adding to or removing from the copy leaves
			// the source's list unchanged.
			_glyphContexts = new List<GlyphDisplayContext>();
			_glyphContexts.AddRange(source.RegisterCommand);

			_primaryMatrix = new PdfMatrix(source.UpdateReference);
			// FreePackage is not inherited; each copy starts with a new PdfMatrix.
			_secondaryMatrix = new PdfMatrix();
			_allocateNode = source._allocateNode;
			_softMask = source._softMask;
		}

		public override double[] StrokeColor
		{
			get { return base.StrokeColor; }
			set
			{
				base.StrokeColor = value;
				_strokePattern = null;
			}
		}

		public override double[] FillColor
		{
			get { return base.FillColor; }
			set
			{
				base.FillColor = value;
				_fillPattern = null;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public GraphicPattern StrokePattern
		{
			get { return _strokePattern; }
			set
			{
				// The colour is cleared through the base setter and the pattern is assigned
				// afterwards, so the pattern is what remains set.
				base.StrokeColor = null;
				_strokePattern = value;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public GraphicPattern FillPattern
		{
			get { return _fillPattern; }
			set
			{
				base.FillColor = null;
				_fillPattern = value;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal GraphicSoftMask UpdateImage
		{
			get { return _softMask; }
			set { _softMask = value; }
		}

		internal bool AllocateNode
		{
			get { return _allocateNode; }
			set { _allocateNode = value; }
		}

		internal CommandType ExitMemory
		{
			get { return _commandType; }
			set { _commandType = value; }
		}

		internal List<GlyphDisplayContext> RegisterCommand
		{
			get { return _glyphContexts; }
			set { _glyphContexts = value; }
		}

		internal PdfMatrix UpdateReference
		{
			get { return _primaryMatrix; }
			set { _primaryMatrix = value; }
		}

		internal PdfMatrix FreePackage
		{
			get { return _secondaryMatrix; }
			set { _secondaryMatrix = value; }
		}
	}
}

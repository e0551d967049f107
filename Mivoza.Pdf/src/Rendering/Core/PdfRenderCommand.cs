using System.ComponentModel;

namespace Mivoza.Pdf.Rendering.Core
{
	/// <exclude />
	[EditorBrowsable(EditorBrowsableState.Never)]
	public enum PdfRenderCommand
	{
		/// <exclude />
		None = 0,
		/// <exclude />
		StrokePath = 1,
		/// <exclude />
		FillPath = 2,
		/// <exclude />
		ClipPath = 3,
		/// <exclude />
		ClipStrokePath = 4,
		/// <exclude />
		EndClip = 5,
		/// <exclude />
		FillShading = 6,
		/// <exclude />
		FillImage = 7,
		/// <exclude />
		FillImageMask = 8,
		/// <exclude />
		FillImageWithMask = 9,
		/// <exclude />
		ClipImageMask = 10,
		/// <exclude />
		BeginPatternTile = 11,
		/// <exclude />
		EndPatternTile = 12,
		/// <exclude />
		RenderPattern = 13,
		/// <exclude />
		BeginSoftMask = 14,
		/// <exclude />
		EndSoftMask = 15,
		/// <exclude />
		BeginTransparencyGroup = 16,
		/// <exclude />
		EndTransparencyGroup = 17,
		/// <exclude />
		BeginType3Glyph = 18,
		/// <exclude />
		EndType3Glyph = 19,
		/// <exclude />
		RenderType3Text = 20,
		/// <exclude />
		BeginGroup = 21,
		/// <exclude />
		EndGroup = 22,
	}
}

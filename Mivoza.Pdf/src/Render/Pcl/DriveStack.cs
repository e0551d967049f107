/*
 * Plain data holder for one saved state: a clip box, two rendering surfaces, a blend mode, a
 * matrix and several scalar and object values, with no behaviour beyond automatic get and set.
 */
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Rendering;
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Rendering.RenderingSurfaces;
namespace Mivoza.Pdf.Render.Pcl
{
	/// <summary>
	/// Snapshot of graphics state saved and restored through ActionDictionary.
	/// </summary>
	internal class DriveStack
    {
        internal DriveStack()
        {
        }
        /// <summary>
        /// The constructor assigns nothing, so each property keeps its type's default value until a
        /// caller sets it.
        /// </summary>
        internal BoundingBox SavedClipBox { get; set; }
		internal PdfRenderingSurface SavedSurface { get; set; }
		internal PdfRenderingSurface MaskSurface { get; set; }
		internal PdfBlendMode PrintActivator { get; set; }
		internal int CloneNode { get; set; }
      
        internal double AttachDevice { get; set; }
		internal PdfMatrix DisableCommand { get; set; }
		internal double ConnectProject { get; set; }
		internal double SplitToolbar { get; set; }
		internal object ReplaceFile { get; set; }
    }
}

/*
 * Holds the root node built by ConvertPageToRenderList, so one list can be passed to
 * ConvertRenderListToImage more than once.
 */
using Mivoza.Pdf.Rendering.Core;

namespace Mivoza.Pdf.Rendering
{
	public class PdfRenderList
	{
		private PdfRenderNode _rootNode;

		internal PdfRenderList(PdfRenderNode rootNode)
		{
			this._rootNode = rootNode;
		}

		internal PdfRenderNode SelectAssistant
		{
			get { return _rootNode; }
			set { _rootNode = value; }
		}
	}
}

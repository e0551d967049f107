/*
 * Title and command for the create-document entry that PdfViewCell renders.
 */
using VelbeVik.Services.Utilities;

namespace VelbeVik.Controls.PdfEditor
{
	public class AddNewDocumentItem
	{
		public string Title { get; set; }
		public DelegateCommand AddNewDocumentCommand { get; set; }
	}
}

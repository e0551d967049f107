/*
 * Reuses RenameFolderFileView for renaming PDF files: the subclass only adds an empty constructor,
 * so everything it shows and does comes from that base view.
 */
using VelbeVik.Base.GenericViewModel;
using Autofac;
using Xamarin.Forms;
using VelbeVik.SubViews.FolderFileManagement;
using VelbeVik.Navigator;
using VelbeVik.Services.Document;
using VelbeVik.Services.Language;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Utilities.Messaging;
using VelbeVik.VmServices.Pdf;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;

namespace VelbeVik.SubViews.PdfEditor
{
    public class RenamePdfFileView : RenameFolderFileView
    {
        public RenamePdfFileView()
        {
        }
    }
}

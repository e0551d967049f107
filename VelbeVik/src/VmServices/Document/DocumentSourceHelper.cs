using System.Diagnostics;
using System.IO;
using VelbeVik.Services.FileSystem;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using VelbeVik.Utilities;
using Xamarin.Forms;

namespace VelbeVik.VmServices.Document
{
    public class DocumentSourceHelper : IDocumentSourceHelper
    {
        /// <summary>
        /// When isUrl is true, the name is used as a URL as it is; otherwise it is treated as a
        /// file under the offline documents folder.
        /// </summary>
        public UrlWebViewSource OpenInWebView(string sourceFileName, bool isUrl)
        {
            if (isUrl == true)
            {
                return new UrlWebViewSource { Url = sourceFileName };
            }

            var pathManager = Resolver.Resolve<IPathManager>();

            // Every space is removed from the whole combined path, including the folder part, so
            // the stored file names must not rely on spaces.
            string path = Path.Combine(pathManager.GetOfflineDocumentsPath(), sourceFileName).Replace(" ","");
            Debug.WriteLine("Open file in WebView: {0}", path);


            return new UrlWebViewSource { Url = path };
        }
    }
}

/*
 * Returns a UrlWebViewSource for a file path; isUrl defaults to false.
 */
using Xamarin.Forms;

namespace VelbeVik.Utilities
{
    public interface IDocumentSourceHelper
    {
        UrlWebViewSource OpenInWebView(string filePath, bool isUrl = false);
    }
}

/*
 * Wraps a Xamarin.Forms WebView as a browser whose ContentViewer is that WebView. Setting Source
 * stores the new source and assigns it to the WebView. ScrollPosition always reads 0 and ignores
 * writes.
 */
using Xamarin.Forms;

namespace VelbeVik.Pages.Browser
{
    public class GenericWebViewBrowser : IOfflineBrowser
    {
        private WebViewSource _source;

        public GenericWebViewBrowser(WebViewSource source)
        {
            _source = source;
            ContentViewer = new WebView
            {
                Source = source
            };
        }

        public WebViewSource Source
        {
            get => _source;
            set
            {
                _source = value;
                ((WebView)ContentViewer).Source = _source;
            }
        }

        public float ScrollPosition { get => 0; set { } }

        public View ContentViewer { get; private set; }
    }
}

/*
 * Wraps an OfflineWebView as IOfflineBrowser content, creating it once in the constructor and
 * forwarding Source and ScrollPosition to it.
 */
using VelbeVik.Controls;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using Plugin.Settings;
using Xamarin.Forms;

namespace VelbeVik.Pages.Browser
{
    public class OfflineWebViewBrowser : IOfflineBrowser
    {
        private WebViewSource _source;

        public OfflineWebViewBrowser(WebViewSource source)
        {
            _source = source;
            // ContentViewer is set only here, so the casts in Source and ScrollPosition always see
            // this OfflineWebView.
            ContentViewer = new OfflineWebView { Source = source };
        }

        public WebViewSource Source
        {
            get { return _source; }
            set
            {
                // The field and the view's Source are updated together so the getter matches what
                // is shown.
                _source = value;
                ((OfflineWebView)ContentViewer).Source = _source;
            }
        }

        public View ContentViewer { get; private set; }

        public float ScrollPosition
        {
            get
            {
                return ((OfflineWebView)ContentViewer).ScrollPosition;
            }
            set
            {
                ((OfflineWebView)ContentViewer).ScrollPosition = value;
            }
        }
        
    }
}

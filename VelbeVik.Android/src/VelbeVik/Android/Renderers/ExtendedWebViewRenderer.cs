/*
 * Android renderer for ExtendedWebView. It enables JavaScript, uses the WebView's default initial
 * scale, and installs a client that hands URLs with one custom scheme back to the element as login
 * callbacks. It serves the element's navigation requests by clearing all cookies and then setting
 * the element's Source. On each element change, the navigation handler moves from the old element
 * to the new one.
 */
using Android.Content;
using Android.Webkit;
using System;
using Xamarin.Forms.Platform.Android;
using VelbeVik.Controls.WebView;
using Xamarin.Forms;
using System.Threading.Tasks;
using VelbeVik.Android.Renderers;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

[assembly: Xamarin.Forms.ExportRenderer(typeof(VelbeVik.Controls.WebView.ExtendedWebView), typeof(VelbeVik.Android.Renderers.ExtendedWebViewRenderer))]
namespace VelbeVik.Android.Renderers
{
    public class ExtendedWebViewRenderer : WebViewRenderer
    {
        public ExtendedWebViewRenderer(Context context) : base(context)
        { }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.WebView> e)
        {
            base.OnElementChanged(e);

            if (e.OldElement != null)
            {
                if (e.OldElement is ExtendedWebView extendedWebView)
                {
                    extendedWebView.PageReadyToNavigateToUrlHandler -= OnPageReadyToNavigateToUrlRequested;
                }
            }

            if (e.NewElement != null)
            {
                if (e.NewElement is ExtendedWebView view && Control != null)
                {
                    view.PageReadyToNavigateToUrlHandler += OnPageReadyToNavigateToUrlRequested;
                    Control.SetWebViewClient(new MyWebViewClient(view));
                    // A scale of 0 leaves the initial zoom to the WebView's default.
                    Control.SetInitialScale(0);
                    Control.Settings.JavaScriptEnabled = true;
                }
            }
        }

        private Task OnPageReadyToNavigateToUrlRequested(object sender, PageReadyToNavigateToUrlEventArgs args)
        {
            // Clears cookies for every site in the shared store before the new page loads; passing
            // null means no completion callback.
            global::Android.Webkit.CookieManager.Instance.RemoveAllCookies(null);
            var webView = Element;

            if (webView != null)
            {
                webView.Source = args.Uri;
            }

            // Returns an already completed task, so an awaiting caller resumes at once while the
            // page is still loading.
            return Task.FromResult(true);
        }
    }

    public class MyWebViewClient : WebViewClient
    {
        private readonly ExtendedWebView _extendedWebView;
        public MyWebViewClient(ExtendedWebView extendedWebView)
        {
            _extendedWebView = extendedWebView;
        }

        public override bool ShouldOverrideUrlLoading(global::Android.Webkit.WebView view, IWebResourceRequest request)
        {
            // The scheme is compared exactly and case-sensitively. Returning true stops the
            // WebView from loading the URL itself.
            if (request.Url.Scheme.Equals("com.dravevio.connect"))
            {
                _extendedWebView.InvokeHandleLoginUrl(request.Url.ToString());
                return true;
            }

            return base.ShouldOverrideUrlLoading(view, request);
        }
    }
}

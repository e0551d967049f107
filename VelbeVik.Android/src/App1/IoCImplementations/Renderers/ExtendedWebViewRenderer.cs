/*
 * Android renderer for ExtendedWebView that, on attach, subscribes to its navigation request,
 * installs a custom WebViewClient and enables JavaScript, and on detach unsubscribes. A navigation
 * request clears all cookies before loading the given URI. MyWebViewClient sends any URL with one
 * custom scheme to the control's login handler instead of loading it.
 */
using System;
using System.Threading.Tasks;
using VelbeVik.Controls.WebView;
using App1.IoCImplementations.Renderers;
using Android.Webkit;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly:ExportRenderer(typeof(ExtendedWebView), typeof(ExtendedWebViewRenderer))]
namespace App1.IoCImplementations.Renderers
{
    public class ExtendedWebViewRenderer : WebViewRenderer
	{
		public ExtendedWebViewRenderer(Android.Content.Context context) : base(context)
		{
		}

		protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.WebView> e)
		{
			base.OnElementChanged(e);

			//unsubscribe
			if (e.OldElement != null)
			{
				var customWebView = (ExtendedWebView)e.OldElement;
				customWebView.PageReadyToNavigateToUrlHandler -= OnPageReadyToNavigateToUrlRequested;
			}

			//subscribe
			if (e.NewElement != null)
			{
				var customWebView = e.NewElement as ExtendedWebView;

				if (customWebView != null && Control != null)
				{
					customWebView.PageReadyToNavigateToUrlHandler += OnPageReadyToNavigateToUrlRequested;
					Control.SetWebViewClient(new MyWebViewClient(customWebView));
					// A scale of 0 leaves the initial zoom to the WebView default.
					Control.SetInitialScale(0);
					Control.Settings.JavaScriptEnabled = true;
				}
			}
		}

        private Task OnPageReadyToNavigateToUrlRequested(object sender, PageReadyToNavigateToUrlEventArgs args)
        {
            // A null callback clears the cookies without waiting for the result.
            Android.Webkit.CookieManager.Instance.RemoveAllCookies(null);
            var webView = Element;
            if (webView != null)
            {
                webView.Source = args.Uri;
            }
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

		public override bool ShouldOverrideUrlLoading(Android.Webkit.WebView view, IWebResourceRequest request)
		{
			// Returning true keeps the WebView from loading this URL; the full URL string is
			// handed to the control instead.
			if (request.Url.Scheme.Equals("com.dravevio.connect"))
			{
				_extendedWebView.InvokeHandleLoginUrl(request.Url.ToString());
			    return true;
			}
			return base.ShouldOverrideUrlLoading(view,request);
		}
	}
}

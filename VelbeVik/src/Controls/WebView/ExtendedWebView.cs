/*
 * Extends the Xamarin.Forms web view with a ready delegate that marks the login page initialized,
 * and a login-URL event raised by explicit calls.
 */
using System;
using System.Threading.Tasks;

namespace VelbeVik.Controls.WebView
{
  public class ExtendedWebView : Xamarin.Forms.WebView
  {
    public bool WasTheLoginPageInitialized { get; private set; } = false;
    public PageReadyToNavigateToUrl PageReadyToNavigateToUrlHandler;
    public delegate Task PageReadyToNavigateToUrl(object sender, PageReadyToNavigateToUrlEventArgs args);

    public ExtendedWebView()
    {
      // Added in the constructor, so handlers added later run after the flag is set.
      PageReadyToNavigateToUrlHandler += (sender, args) =>
      {
        WasTheLoginPageInitialized = true;
        return Task.FromResult(true);
      };
    }

    /// <summary>
    /// Called when the login URL arrives.
    /// </summary>
    public event EventHandler<string> HandleLoginUrl;

    public void InvokeHandleLoginUrl(string url)
    {
      // Does nothing when no handler is subscribed.
      HandleLoginUrl?.Invoke(this, url);
    }
  }
}

/*
 * Opens web pages in a Custom Tab with fade animations, a close icon and a white toolbar,
 * restricted to the package returned by CustomTabsHelper. A caller may pass a TaskCompletionSource
 * to OpenUri. It is kept until HandleLoginTcs receives the login result, then completed and
 * cleared. PossibleToOpenBrowserInApp reports whether a suitable package was found.
 */
using System.Threading.Tasks;

using VelbeVik.Services.Browser;
using Android.Content;
using Android.Graphics;
using Android.Net;
using Android.Support.CustomTabs;

using Plugin.CurrentActivity;

namespace VelbeVik.IoCImplementations
{
    public class DroidBrowserService : IBrowserService
    {
        private TaskCompletionSource<bool> _loginTaskCompletionSource;
        /// <summary>
        /// True when the latest OpenUri call was given a completion source.
        /// </summary>
        public bool WasLastOpenUriRanWithTaskCompletionSource { get; private set; }

        public void OpenUri(string uri, TaskCompletionSource<bool> taskCompletionSource = null)
        {
            // Set on every call; this class never resets it.
            BrowserOpened = true;
            var activity = CrossCurrentActivity.Current.Activity;
            var packageName = GetChromePackageName();

            WasLastOpenUriRanWithTaskCompletionSource = taskCompletionSource != null;
            _loginTaskCompletionSource = taskCompletionSource;

            var customTabsIntentBuilder = new CustomTabsIntent.Builder();
            customTabsIntentBuilder.SetStartAnimations(CrossCurrentActivity.Current.Activity, global::Android.Resource.Animation.FadeIn,
                0);
            customTabsIntentBuilder.SetExitAnimations(CrossCurrentActivity.Current.Activity, 0,
                global::Android.Resource.Animation.FadeOut);
            // The close icon is decoded from a resource id in the activity's resources.
            customTabsIntentBuilder.SetCloseButtonIcon(BitmapFactory.DecodeResource(activity.Resources, 17301560));
            customTabsIntentBuilder.SetToolbarColor(Color.White.ToArgb());
            var customTabsIntent = customTabsIntentBuilder.Build();
            // Restricts the intent to the package found by CustomTabsHelper.
            customTabsIntent.Intent.SetPackage(packageName);

            customTabsIntent.LaunchUrl(activity, Uri.Parse(uri));
        }

        public bool PossibleToOpenBrowserInApp => !string.IsNullOrEmpty(GetChromePackageName());

        public bool BrowserOpened { get; set; }

        public void HandleLoginTcs(bool success)
        {
            // Success is set only while the task is still pending, so a repeated success call is
            // ignored.
            if (success)
            {
                if (_loginTaskCompletionSource?.Task != null && !_loginTaskCompletionSource.Task.IsCompleted)
                {
                    _loginTaskCompletionSource.SetResult(true);
                }
            }
            else
            {
                _loginTaskCompletionSource?.SetResult(false);
            }

            // The source is dropped after either outcome, so later calls do nothing until OpenUri
            // supplies a new one.
            _loginTaskCompletionSource = null;

        }

        private static string GetChromePackageName()
        {
            return CustomTabsHelper.GetPackageNameToUse(CrossCurrentActivity.Current.Activity);
        }
    }
}

/*
 * Hosts an ExtendedWebView for the login flow. On size allocation it starts navigation to the view
 * model's LoginUrl, until the web view reports the page initialized. Each finished navigation is
 * appended to a static history and then inspected: a URL holding all of token, userid, username
 * and email goes to SaveAndSyncUserData; a loginintegrated.aspx page closes the modal with a false
 * result; anything else goes to HandleIfErrorOccurred. The web view's HandleLoginUrl event feeds
 * the same success check. The optional ProgressBar shows during navigation and hides when
 * navigation completes or the close command runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelbeVik.Base.GenericView;
using VelbeVik.Controls.Buttons;
using VelbeVik.Controls.WebView;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Settings
{
    public class LoginWebView : ContentBase
    {
        public DashboardProgressBar ProgressBar { get; set; }
        /// <summary>
        /// Public and static, so every instance appends to and passes along the same list, and
        /// nothing here clears it.
        /// </summary>
        public static List<string> NavigationHistory = new List<string>();

        readonly ExtendedWebView _webView;

        public LoginWebView()
        {
            _webView = new ExtendedWebView();
            Content = _webView;

            _webView.Navigating += (sender, args) =>
            {
                SetProgressBar(true);
            };

            _webView.Navigated += async (sender, args) =>
            {
                SetProgressBar(false);

                var newUrl = (_webView.Source as UrlWebViewSource)?.Url;
                NavigationHistory.Add(newUrl);

                // A plain ordinal substring test: "?token=a&userid=1&username=u&email=e" passes,
                // while a URL lacking "email" or spelling it "Token" fails.
                bool isLoginSucceeded = new List<string>()
                {
                    "token","userid", "username", "email"
                }.All(newUrl.Contains);

                // Without a LoginViewModel the URL is still recorded in the history, but nothing
                // else happens.
                if (!(BindingContext is LoginViewModel context))
                    return;

                if (isLoginSucceeded)
                {
                    await context.SaveAndSyncUserData(newUrl);
                }
                else
                {
                    if (newUrl.Contains("loginintegrated.aspx"))
                    {
                        await context.CloseLoginWebView();
                        // Runs after the modal has closed. SetResult throws if the task is already
                        // complete, so this relies on nothing having completed it earlier.
                        context.TaskCompletionSource?.SetResult(false);
                        return;
                    }

                    await context.HandleIfErrorOccurred(newUrl);
                }
            };

            _webView.HandleLoginUrl += async (sender, loginUrl) =>
            {
                bool isLoginSucceeded = new List<string>()
                {
                    "token","userid", "username", "email"
                }.All(loginUrl.Contains);

                if (isLoginSucceeded)
                {
                    if (BindingContext is LoginViewModel context)
                    {
                        await context.SaveAndSyncUserData(loginUrl);
                    }
                }
            };
        }

        /// <summary>
        /// Runs on every size change, but returns early once the web view reports the login page
        /// initialized.
        /// </summary>
        protected override async void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            if (_webView.WasTheLoginPageInitialized)
            {
                return;
            }

            if (BindingContext is LoginViewModel loginViewModel)
            {
                await _webView.PageReadyToNavigateToUrlHandler(this, new PageReadyToNavigateToUrlEventArgs(new Uri(loginViewModel.LoginUrl), NavigationHistory));
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            
            if (!(BindingContext is LoginViewModel context))
                return;
            
            // A handler is added each time the context changes to a LoginViewModel; it only hides
            // the progress bar.
            context.CloseCommandExecuted += (sender, e) =>
            {
                SetProgressBar(false);
            };
        }
        
        /// <summary>
        /// Does nothing until ProgressBar is assigned. It marks the bar indeterminate and ties its
        /// visibility to its activity.
        /// </summary>
        void SetProgressBar(bool isActiveAndVisible)
        {
            if (ProgressBar == null)
                return;

            ProgressBar.IsUnknown = true;
            ProgressBar.IsActive = isActiveAndVisible;
            ProgressBar.IsVisible = isActiveAndVisible;
        }
    }
}

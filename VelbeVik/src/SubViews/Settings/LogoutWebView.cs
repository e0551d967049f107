/*
 * Hosts an ExtendedWebView that loads the view model's LogoutUrl on size allocation, until the web
 * view reports the page initialized. The first finished navigation is treated as a completed
 * logout, and HandleLogout is called at most once per instance. Each navigated URL is appended to
 * a private static history that all instances share and that is passed to the web view when
 * navigation starts. The optional ProgressBar shows while navigating; running the close command
 * hides it and reports false to a waiting caller.
 */
using System;
using System.Collections.Generic;
using VelbeVik.Base.GenericView;
using VelbeVik.Controls.Buttons;
using VelbeVik.Controls.WebView;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Settings
{
    public class LogoutWebView : ContentBase
    {
        public DashboardProgressBar ProgressBar { get; set; }
        static readonly List<string> NavigationHistory = new List<string>();
        readonly ExtendedWebView _webView;
        /// <summary>
        /// Set before HandleLogout is awaited, so a further Navigated event that arrives during it
        /// returns early.
        /// </summary>
        bool _isLogoutHandled;

        public LogoutWebView()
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

                if (!(BindingContext is LogoutViewModel context))
                    return;

                // Also skips when the caller's task has already finished, for example after the
                // close handler reported false.
                if (_isLogoutHandled || context.TaskCompletionSource?.Task.IsCompleted == true)
                    return;

                _isLogoutHandled = true;
                await context.HandleLogout();
            };
        }
        
        protected override async void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            if (_webView.WasTheLoginPageInitialized)
            {
                return;
            }

            if (BindingContext is LogoutViewModel loginViewModel)
            {
                await _webView.PageReadyToNavigateToUrlHandler(this, new PageReadyToNavigateToUrlEventArgs(new Uri(loginViewModel.LogoutUrl), NavigationHistory));
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (!(BindingContext is LogoutViewModel context))
                return;

            context.CloseCommandExecuted += (sender, e) =>
            {
                SetProgressBar(false);
                // TrySetResult leaves a task that is already complete unchanged instead of
                // throwing.
                context.TaskCompletionSource?.TrySetResult(false);
            };
        }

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

/*
 * Drives the login modal. OnNavigatedTo takes an optional TaskCompletionSource<bool> from a caller
 * awaiting the outcome, switches soft input to resize and pauses rate requests, and
 * OnViewDisappearing reverses both. The hosting LoginWebView calls SaveAndSyncUserData when a URL
 * carries the login data, or HandleIfErrorOccurred to probe a page that may have failed.
 * CloseCommand, the error path and a successful login each report the outcome to a waiting caller.
 * Once a login starts, a flag makes CloseCommand's can-execute check return false. Subscribers
 * learn of closing and success through two weak events.
 */
using System;
using System.Threading.Tasks;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using VelbeVik.Base.GenericViewModel;
using VelbeVik.Navigator;
using VelbeVik.Services.Authentication;
using VelbeVik.Services.Language;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Utilities.Http;
using VelbeVik.Services.Utilities.Url;
using VelbeVik.Utilities;
using VelbeVik.VmServices.Rate;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Settings
{
    public class LoginViewModel : ViewModelBase, INavigable
    {
        readonly INavigator _navigator;
        readonly ILoginService _loginService;
        readonly IHttpClientFactory _httpClientFactory;
        readonly IRateRequestService _rateRequestService;
        readonly IWindowSoftInputModeChanger _windowSoftInputModeChanger;
        /// <summary>
        /// Read by CloseCommand's can-execute check. It starts true and is cleared when
        /// SaveAndSyncUserData begins; nothing here sets it back.
        /// </summary>
        bool _isClosingThePopupAllowed;

        public LoginViewModel(INavigator navigator, IWindowSoftInputModeChanger windowSoftInputModeChanger, ILoginService loginService, IRateRequestService rateRequestService, IHttpClientFactory httpClientFactory)
        {
            _navigator = navigator;
            _loginService = loginService;
            _httpClientFactory = httpClientFactory;
            _rateRequestService = rateRequestService;
            _windowSoftInputModeChanger = windowSoftInputModeChanger;
            _isClosingThePopupAllowed = true;

            #region Commands

            // Notifies CloseCommandExecuted subscribers first, then reports false to a waiting
            // caller, then closes the modal. A null TaskCompletionSource means no caller is
            // waiting.
            CloseCommand = new DelegateCommand(async () =>
            {
                WeakEventManager.InvokeHandlers(nameof(CloseCommandExecuted), this);
                TaskCompletionSource?.SetResult(false);
                await navigator.CloseModal();
            }, () => _isClosingThePopupAllowed);

            #endregion
        }

        /// <summary>
        /// Can refresh every view before closing the modal. LoginWebView calls it with the default
        /// false when it reaches the loginintegrated.aspx page.
        /// </summary>
        public Task CloseLoginWebView(bool refreshAllViews = false) {
            if (refreshAllViews) {
                _navigator.RefreshAllViews();
            }
            
            return _navigator.CloseModal();
        }


        /// <summary>
        /// Reverses OnNavigatedTo: it restores the adjust soft-input mode and resumes the rate
        /// request service.
        /// </summary>
        public override void OnViewDisappearing()
        {
            base.OnViewDisappearing();

            _windowSoftInputModeChanger.ChangeToAdjust();

            _rateRequestService.OnResume();
        }

        public Task OnNavigatedTo(object parameter)
        {
            // Any other parameter, including null, leaves TaskCompletionSource null, and
            // SaveAndSyncUserData later reads that as a login started from the settings page.
            if (parameter is TaskCompletionSource<bool> taskCompletionSource)
            {
                TaskCompletionSource = taskCompletionSource;
            }

            _windowSoftInputModeChanger.ChangeToResize();

            _rateRequestService.OnSleep();

            return Task.FromResult(true);
        }

        #region Events

        public event EventHandler CloseCommandExecuted
        {
            add { WeakEventManager.WeakSubscribe(value, nameof(CloseCommandExecuted)); }
            remove { WeakEventManager.Unsubscribe(value.Target, nameof(CloseCommandExecuted)); }
        }

        public event EventHandler UserSuccessfullyLoggedIn
        {
            add { WeakEventManager.WeakSubscribe(value, nameof(UserSuccessfullyLoggedIn)); }
            remove { WeakEventManager.Unsubscribe(value.Target, nameof(UserSuccessfullyLoggedIn)); }
        }

        #endregion

        #region Commands

        public DelegateCommand CloseCommand { get; }

        #endregion

        #region Properties

        public TaskCompletionSource<bool> TaskCompletionSource { get; private set; }

        /// <summary>
        /// Resolved through the service locator on every read rather than injected.
        /// </summary>
        public string LoginUrl => Resolver.Resolve<IUrlGenerator>().GetLoginUrl();

        #endregion

        #region Methods

        /// <summary>
        /// Called with a URL that has already passed the token, userid, username and email check.
        /// Closing is blocked and success subscribers are notified before the URL is parsed.
        /// </summary>
        public async Task SaveAndSyncUserData(string url)
        {
            _isClosingThePopupAllowed = false;
            WeakEventManager.InvokeHandlers(nameof(UserSuccessfullyLoggedIn), this);

            var uri = new Uri(url);
            var loginResult = _loginService.CreateLoginResult(uri);

            // Captured before the awaits. The second argument passed to SaveAndSyncUserData below
            // is the same test: true when no caller is waiting.
            var isUserLoggingFromSettingsPage = TaskCompletionSource == null;

            // Saving and syncing run concurrently with closing the modal, and views are refreshed
            // only after both have finished.
            await Task.WhenAll(
                _loginService.SaveAndSyncUserData(loginResult, (TaskCompletionSource == null)),
                _navigator.CloseModal());

            _navigator.RefreshAllViews();

            // From settings, the Settings view is shown again with the navigation stack cleared;
            // otherwise the waiting caller receives true.
            if (isUserLoggingFromSettingsPage)
            {
                await _navigator.ShowView(NavigationTypeKey.Settings, null, true, clearStack: true);        
            } 
            else 
            {
                TaskCompletionSource.SetResult(true);
            }
        }

        /// <summary>
        /// Waits 1.9 seconds, then requests the page itself. Only a 500 status or an exception,
        /// such as a network failure or a bad URL, shows the localized load error, reports false
        /// and closes the modal. Every other status leaves the modal open.
        /// </summary>
        public async Task HandleIfErrorOccurred(string newUrl) {
            await Task.Delay(1900);
            
            try {
                // The client obtained from the factory is disposed when the block ends.
                using (var client = _httpClientFactory.GetHttpClient())
                {
                    var result = await client.GetAsync(newUrl);
                    
                    if (result.StatusCode == System.Net.HttpStatusCode.InternalServerError) {
                        await PopupManager.DisplayErrorAlert("Error_LoginPageFailedToLoad".Localize());

                        TaskCompletionSource?.SetResult(false);
                        await _navigator.CloseModal();
                    }
                }
            }
            catch (Exception ex) {
                Console.WriteLine(ex);

                await PopupManager.DisplayErrorAlert("Error_LoginPageFailedToLoad".Localize());

                TaskCompletionSource?.SetResult(false);
                await _navigator.CloseModal();
            }
        }

        public Task ShowView(NavigationTypeKey navigationTypeKey) => _navigator.ShowView(navigationTypeKey, true);

        #endregion
    }
}

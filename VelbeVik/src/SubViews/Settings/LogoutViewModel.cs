/*
 * Drives the logout modal with the same lifecycle as login: OnNavigatedTo stores an optional
 * caller TaskCompletionSource<bool>, switches soft input to resize and pauses rate requests, and
 * OnViewDisappearing reverses both. LogoutWebView calls HandleLogout after a finished navigation.
 * HandleLogout blocks CloseCommand, raises UserSuccessfullyLoggedOut, navigates and refreshes
 * views, then reports true to a waiting caller. CloseCommand itself only raises
 * CloseCommandExecuted and closes the modal; the web view's handler for that event reports false.
 */
using System;
using System.Threading.Tasks;
using VelbeVik.Base.GenericViewModel;
using VelbeVik.Navigator;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Utilities.Url;
using VelbeVik.Utilities;
using VelbeVik.VmServices.Rate;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Settings
{
    public class LogoutViewModel : ViewModelBase, INavigable
    {
        readonly INavigator _navigator;
        readonly IRateRequestService _rateRequestService;
        readonly IUrlGenerator _urlGenerator;
        readonly IWindowSoftInputModeChanger _windowSoftInputModeChanger;
        /// <summary>
        /// Gates CloseCommand's can-execute check. HandleLogout clears it and nothing here resets
        /// it.
        /// </summary>
        bool _isClosingThePopupAllowed;

        public LogoutViewModel(INavigator navigator, IWindowSoftInputModeChanger windowSoftInputModeChanger, IRateRequestService rateRequestService,
            IUrlGenerator urlGenerator)
        {
            _navigator = navigator;
            _urlGenerator = urlGenerator;
            _rateRequestService = rateRequestService;
            _windowSoftInputModeChanger = windowSoftInputModeChanger;
            _isClosingThePopupAllowed = true;

            #region Commands

            CloseCommand = new DelegateCommand(async () =>
            {
                WeakEventManager.InvokeHandlers(nameof(CloseCommandExecuted), this);
                await _navigator.CloseModal();
            }, () => _isClosingThePopupAllowed);

            #endregion
        }

        /// <summary>
        /// Null when the modal was opened from settings; otherwise the caller awaits its result.
        /// </summary>
        public TaskCompletionSource<bool> TaskCompletionSource { get; private set; }

        #region Commands

        public DelegateCommand CloseCommand { get; }

        #endregion

        #region Properties

        /// <summary>
        /// Produced by the injected URL generator on each read.
        /// </summary>
        public string LogoutUrl => _urlGenerator.GetLogoutUrl();

        #endregion

        #region Methods

        public Task OnNavigatedTo(object parameter)
        {
            if (parameter is TaskCompletionSource<bool> taskCompletionSource)
            {
                TaskCompletionSource = taskCompletionSource;
            }

            _windowSoftInputModeChanger.ChangeToResize();

            _rateRequestService.OnSleep();

            return Task.FromResult(true);
        }

        public override void OnViewDisappearing()
        {
            base.OnViewDisappearing();

            _windowSoftInputModeChanger.ChangeToAdjust();

            _rateRequestService.OnResume();
        }

        #endregion

        #region Events

        public event EventHandler CloseCommandExecuted
        {
            add { WeakEventManager.WeakSubscribe(value, nameof(CloseCommandExecuted)); }
            remove { WeakEventManager.Unsubscribe(value.Target, nameof(CloseCommandExecuted)); }
        }

        public event EventHandler UserSuccessfullyLoggedOut
        {
            add { WeakEventManager.WeakSubscribe(value, nameof(UserSuccessfullyLoggedOut)); }
            remove { WeakEventManager.Unsubscribe(value.Target, nameof(UserSuccessfullyLoggedOut)); }
        }

        #endregion

        /// <summary>
        /// The order matters here. From settings, the Settings view is shown before the modal
        /// closes and the navigator goes back. All views are then refreshed, and only after that
        /// does a waiting caller receive true.
        /// </summary>
        public async Task HandleLogout()
        {
            _isClosingThePopupAllowed = false;
            WeakEventManager.InvokeHandlers(nameof(UserSuccessfullyLoggedOut), this);

            bool isUserLoggingFromSettingsPage = TaskCompletionSource == null;
            
            if (isUserLoggingFromSettingsPage) {
                await _navigator.ShowView(NavigationTypeKey.Settings, true);
            }

            await _navigator.CloseModal();
            await _navigator.NavigateBack();
            _navigator.RefreshAllViews();
            
            if (!isUserLoggingFromSettingsPage) {
                // LogoutWebView skips HandleLogout when this task is already complete, so this
                // SetResult does not meet a finished task.
                TaskCompletionSource.SetResult(true);
            }
        }
    }
}

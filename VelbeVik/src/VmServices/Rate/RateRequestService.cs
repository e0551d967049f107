/*
 * Decides when to ask the user to rate the app, and shows that prompt. Start arms a 20-second
 * timer unless the app was already rated. Each tick adds the interval to a per-version runtime
 * stored in AppRuntimeInfo.AppRuntimeWithVersion, then runs the time, crash and user checks in
 * that order. When all three pass, the timer stops and a dialog opens. The answer either records
 * the rating and opens the store review, or records a rejection, zeroes the runtime and restarts
 * the timer. OnSleep and OnResume pause and resume the timer, and SaveAppCrashedInfo restarts the
 * runtime count after a crash.
 */
using System;
using System.Threading.Tasks;
using DRAVEVIO.DRASALIN.Common.Gateways.Interfaces;
using DRAVEVIO.DRASALIN.Common.Utilities;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using VelbeVik.Services.Authentication;
using VelbeVik.Services.Language;
using VelbeVik.Services.Notification;
using VelbeVik.Services.Rate;
using VelbeVik.Services.UserProfile;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Utilities.Messaging;
using Xamarin.Forms;

namespace VelbeVik.VmServices.Rate
{
    public class RateRequestService : IRateRequestService
    {
        /// <summary>
        /// Thresholds are in seconds and compared with strict greater-than, so with 20-second ticks
        /// 490 needs 25 ticks (500 s) of stored runtime, 1800 needs 91 ticks and 3600 needs 181.
        /// </summary>
        private const int AmountOfSecondsOfUsingNewVersionToShowRequest = 490;
        private const int MinimalSecondsFromLaunchToShowRequest = 180;
        private const int MinimalSecondsFromLastCrashToShowRequest = 1800;
        private const int MinimalSecondsFromLastRejectRatingToShowRequest = 3600;

        private ITimer _timer;
        private readonly IPopupManager _popupManager;
        private readonly IStoreService _storeService;
        private readonly IUserProfileService _userProfileSettings;
        private readonly IAuthenticationManager _authenticationManager;
        private readonly INetworkGatewayService _networkGatewayService;
        private readonly INotificationServiceProxy _notificationsService;
        /// <summary>
        /// _started limits Start to one run per instance, and _popupShown is set while the dialog
        /// is open so OnResume does not restart the timer under it.
        /// </summary>
        private bool _started;
        private bool _popupShown;

        public RateRequestService(IAuthenticationManager authManager,
                                  IUserProfileService userProfileService,
                                  IStoreService storeService,
                                  IPopupManager popupManager,
                                  INetworkGatewayService networkGatewayService,
                                  INotificationServiceProxy notificationServiceProxy)
        {
            _popupManager = popupManager;
            _storeService = storeService;
            _authenticationManager = authManager;
            _userProfileSettings = userProfileService;
            _networkGatewayService = networkGatewayService;
            _notificationsService = notificationServiceProxy;
        }

        public void Start()
        {
            if (_started)
            {
                return;
            }

            // The flag is set before the rated check, so an early return still blocks every later
            // call.
            _started = true;
            var appInfo = AppRuntimeInfo.AppRuntimeWithVersion;
            var userProfile = _userProfileSettings.GetCurrentProfile();
            // A rating in the profile suppresses the prompt for good, while a rating in the
            // runtime model counts only if it was made on the current version. A null model on
            // first run falls through to starting the timer.
            if ((userProfile.RatedTheApp.HasValue && userProfile.RatedTheApp.Value) || (appInfo != null && appInfo.AppRatedAtInstance && appInfo.AppVersion == _networkGatewayService.GetVersion()))
            {
                return;
            }

            _timer = Resolver.Resolve<ITimer>();
            // Each tick adds exactly this interval to the stored runtime, so the thresholds are
            // reached in 20-second steps.
            _timer.Init(TimeSpan.FromSeconds(20));
            _timer.Tick += TimerOnIntervalPassed;
            _timer.Start();
        }
        public bool CheckAllConditions()
        {
            var appInfo = AppRuntimeInfo.AppRuntimeWithVersion;

            return CheckTimeCondition(appInfo) && CheckCrashCondition(appInfo) &&
                   CheckUserCondition(appInfo);
        }
        public void OnSleep()
        {
            _timer?.Stop();
        }
        public void OnResume()
        {
            if (_popupShown)
            {
                return;
            }

            var appInfo = AppRuntimeInfo.AppRuntimeWithVersion;
            var userProfile = _userProfileSettings.GetCurrentProfile();
            // Unlike Start, this honours the runtime rating flag whatever the version. A null
            // timer, left by an early return in Start, leaves nothing to resume.
            if ((userProfile.RatedTheApp.HasValue && userProfile.RatedTheApp.Value) || (appInfo != null && appInfo.AppRatedAtInstance))
            {
                return;
            }

            _timer?.Start();
        }
        public void SaveAppCrashedInfo()
        {
            var appVersionRuntimeModel = AppRuntimeInfo.AppRuntimeWithVersion;
            if (appVersionRuntimeModel != null)
            {
                appVersionRuntimeModel.Crashed = true;
                // Zeroing the runtime makes the crash wait count from now: CheckCrashCondition
                // passes only after more than 1800 further seconds. A null model stays null, so
                // nothing is recorded before the first tick.
                appVersionRuntimeModel.RuntimeInSeconds = 0;
            }

            AppRuntimeInfo.AppRuntimeWithVersion = appVersionRuntimeModel;
        }

        private void TimerOnIntervalPassed()
        {
            var appVersionRuntimeModel = AppRuntimeInfo.AppRuntimeWithVersion;

            if (appVersionRuntimeModel == null)
            {
                // On the first tick ever, the model starts at one interval (20 s) for the current
                // version.
                appVersionRuntimeModel = new AppVersionRuntimeModel
                {
                    RuntimeInSeconds = _timer.Interval.TotalSeconds,
                    AppVersion = _networkGatewayService.GetVersion()
                };
            }
            else if (appVersionRuntimeModel.AppVersion != _networkGatewayService.GetVersion())
            {
                // A new version starts a fresh count and drops an earlier rating, so the prompt
                // can return for each version. Crashed and AppRateRejectedAtInstance are kept.
                appVersionRuntimeModel.AppVersion = _networkGatewayService.GetVersion();
                appVersionRuntimeModel.RuntimeInSeconds = 0;
                appVersionRuntimeModel.AppRatedAtInstance = false;
            }
            else
            {
                appVersionRuntimeModel.RuntimeInSeconds += _timer.Interval.TotalSeconds;
            }
            // The model is stored before the checks, so the runtime keeps growing even on ticks
            // that show nothing.
            AppRuntimeInfo.AppRuntimeWithVersion = appVersionRuntimeModel;

            if (!CheckAllConditions())
            {
                return;
            }
            var title = "RatingApp_Title".Localize();
            var body = "RatingApp_Body".Localize();
            var rateButtonText = "RatingApp_Rate".Localize();
            var notNowText = "RatingApp_NotNow".Localize();
            // If any text is missing, the tick ends with the timer still running, so the check
            // repeats on the next tick.
            if (string.IsNullOrEmpty(title) || string.IsNullOrEmpty(body) || string.IsNullOrEmpty(rateButtonText) || string.IsNullOrEmpty(notNowText))
            {
                return;
            }
            // Stopping first prevents a later tick from opening a second prompt while the dialog
            // is awaited.
            _timer.Stop();
            _popupShown = true;
            // On iOS the dialog service is called from a task that is started but not awaited;
            // elsewhere the popup manager runs on the main thread. Both paths pass the boolean
            // answer to HandlePopupResult, where true means rate.
            if (Device.RuntimePlatform == Device.iOS)
            {
                // ReSharper disable once UnusedVariable
                var task = Task.Factory.StartNew(async () =>
                {
                    var rateResult = await Resolver.Resolve<VelbeVik.VmServices.Dialog.IDialogService>().ShowDialog(title, body, rateButtonText, notNowText);
                    await HandlePopupResult(rateResult);
                });
            }
            else
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    var rateResult = await _popupManager.DisplayAlert(title, body, rateButtonText, notNowText);
                    await HandlePopupResult(rateResult);
                });
            }
        }

        /// <summary>
        /// <para>Checks that the current version has been used long enough in total and in the current launch.</para>
        /// <para>Accumulated time is saved for every instance, and therefore it can grow over multiple launches of the application.</para>
        /// </summary>
        private bool CheckTimeCondition(AppVersionRuntimeModel appVersionRuntime)
        {
            // CheckAllConditions reaches the other checks only after this returns true, so they
            // never receive a null model.
            return appVersionRuntime != null && appVersionRuntime.RuntimeInSeconds > AmountOfSecondsOfUsingNewVersionToShowRequest
                                             && _timer.TotalTimeInSeconds > MinimalSecondsFromLaunchToShowRequest;
        }
        /// <summary>
        /// <para>Checks that 30 minutes passed since last crash</para>
        /// </summary>
        private bool CheckCrashCondition(AppVersionRuntimeModel appVersionRuntime)
        {
            // If previous session didn't crash or 30 minutes passed since the app crashed, shows rating popup, overwises returns false.
            if (!appVersionRuntime.Crashed)
            {
                return true;
            }
            // Once runtime passes 1800 s after the crash reset, the flag is cleared and stored, so
            // later ticks skip this wait.
            if (appVersionRuntime.RuntimeInSeconds > MinimalSecondsFromLastCrashToShowRequest)
            {
                appVersionRuntime.Crashed = false;
                AppRuntimeInfo.AppRuntimeWithVersion = appVersionRuntime;
                return true;
            }
            return false;
        }

        private bool CheckUserCondition(AppVersionRuntimeModel appVersionRuntime)
        {
            var userProfile = _userProfileSettings.GetCurrentProfile();

            // With a stored profile answer, only a true rejection blocks, until the runtime
            // exceeds 3600 s (the rejection zeroed it). A stored false never blocks.
            if (userProfile.RejectedAppRating.HasValue)
            {
                // Verify that last rejection of rate was more than hour ago.
                if (userProfile.RejectedAppRating.Value && appVersionRuntime.RuntimeInSeconds <= MinimalSecondsFromLastRejectRatingToShowRequest)
                {
                    return false;
                }
            }
            else
            {
                // Without a profile answer, a logged-in user or a rejection on this version also
                // waits for more than 3600 s of runtime. For example, runtime 2000 with a
                // logged-in user returns false, and at 3620 it returns true.
                if ((_authenticationManager.IsUserLoggedIn || appVersionRuntime.AppRateRejectedAtInstance)
                    && appVersionRuntime.RuntimeInSeconds <= MinimalSecondsFromLastRejectRatingToShowRequest)
                {
                    return false;
                }
            }
            return true;
        }

        private async Task OnRateClickAction()
        {
            var appInfo = AppRuntimeInfo.AppRuntimeWithVersion;
            // Both flags are set so Start and OnResume return early from now on. The timer stops
            // only after the store review call returns.
            appInfo.AppRatedAtInstance = true;
            AppRuntimeInfo.AppRuntimeWithVersion = appInfo;
            var userProfileModel = _userProfileSettings.GetCurrentProfile();
            userProfileModel.RatedTheApp = true;
            await SaveProfile(userProfileModel);
            await _storeService.GoToStoreReview();
            _timer.Stop();
        }

        private async Task OnNotRateClickAction()
        {
            var appInfo = AppRuntimeInfo.AppRuntimeWithVersion;
            // Zeroing restarts both the 490-second time check and the 3600-second rejection wait,
            // so the next prompt needs more than an hour of further use.
            appInfo.RuntimeInSeconds = 0;
            appInfo.AppRateRejectedAtInstance = true;
            AppRuntimeInfo.AppRuntimeWithVersion = appInfo;
            var userProfileModel = _userProfileSettings.GetCurrentProfile();
            userProfileModel.RejectedAppRating = true;
            // The timer restarts before the profile save is awaited.
            _timer.Start();
            await SaveProfile(userProfileModel);
        }

        private async Task SaveProfile(DRAVEVIO.DRASALIN.CommunicationModel.Model.User.UserProfile profile)
        {
            // The notification registration is marked dirty before saving and refreshed only after
            // the save completes.
            _notificationsService.MarkAsDirty();
            await _userProfileSettings.SaveProfile(profile);
            await _notificationsService.RegisterOrUpdate(false);
        }

        private async Task HandlePopupResult(bool rateResult)
        {
            if (rateResult)
            {
                await OnRateClickAction();
            }
            else
            {
                await OnNotRateClickAction();
            }
            // The flag clears only after the chosen action finishes. If that action throws, the
            // flag stays set and OnResume will not restart the timer.
            _popupShown = false;
        }
    }
}

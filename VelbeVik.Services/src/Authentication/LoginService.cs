/*
 * Turns a login callback URI into a LoginResult, stores it and brings the user's data up to date.
 * SaveAndSyncUserData saves the login, refreshes the profile and may run a portfolio update
 * through BeginPortfolioUpdateAsync. It then notifies listeners through the messenger, with
 * IsSyncingUserData true for the whole sequence. BeginPortfolioUpdateAsync turns failures into
 * alert popups instead of rethrowing them, and it disables the progress reporter when it finishes.
 */
using VelbeVik.Services.ProgressReporter;
using VelbeVik.Services.Update;
using VelbeVik.Services.Update.Model;
using VelbeVik.Services.Utilities.Messaging;
using VelbeVik.Services.Notification;
using VelbeVik.Services.Utilities.Url;
using VelbeVik.Services.Language;
using System;
using System.Threading.Tasks;
using System.Threading;
using System.Net.Http;
using VelbeVik.Services.Network;
using VelbeVik.Services.Document;
using DRAVEVIO.DRASALIN.Common.Gateways;
using DRAVEVIO.DRASALIN.Common.Utilities.ErrorTracing;
using System.Net;
using VelbeVik.Services.Interfaces;

namespace VelbeVik.Services.Authentication
{
    public class LoginService : ILoginService
    {
        /// <summary>
        /// Query parameter names that CreateLoginResult reads from the callback URI.
        /// </summary>
        public const string TokenParameterName = "token";
        public const string UsernameParameterName = "username";
        public const string UserIdParameterName = "userid";
        public const string EmailParameterName = "email";
        private readonly IAuthenticationManager _authenticationManager;
        private readonly IUpdateService _updateService;
        private readonly IPopupManager _popupManager;
        private readonly IProgressReporterService _progressReporterService;
        private readonly INotificationService _notificationService;
        private readonly IMessenger _messenger;
        private readonly IUserCurrentSettings _userCurrentSettings;

        public LoginService(INotificationService notificationService,
            IProgressReporterService progressReporterService,
            IPopupManager popupManager,
            IUpdateService updateService,
            IAuthenticationManager authenticationManager,
            IMessenger messenger,
            IUserCurrentSettings userCurrentSettings)
        {
            _notificationService = notificationService;
            _progressReporterService = progressReporterService;
            _popupManager = popupManager;
            _updateService = updateService;
            _authenticationManager = authenticationManager;
            _messenger = messenger;
            _userCurrentSettings = userCurrentSettings;
        }

        /// <summary>
        /// Reset in finally, so it drops back to false even when saving or syncing throws.
        /// </summary>
        public bool IsSyncingUserData { get; set; }
        /// <summary>
        /// Set only after a completed save and sync, and never reset within this class.
        /// </summary>
        public bool WasUserLoggedInDuringTheCurrentSession { get; private set; }

        public async Task SaveAndSyncUserData(LoginResult loginResult, bool isPortfolioSyncRequired)
        {
            try
            {
                IsSyncingUserData = true;
                await _authenticationManager.SaveLoginData(loginResult);
                await _notificationService.GetFromTheServerAndSaveLocallyUserProfile(false);

                if (isPortfolioSyncRequired)
                {
                    // A null result is retried every 100 ms, without limit, until a progress pair
                    // is returned.
                    var portfolioUpdateProgress = _progressReporterService.StartReporting(1);

                    while (portfolioUpdateProgress == null)
                    {
                        await Task.Delay(100);
                        portfolioUpdateProgress = _progressReporterService.StartReporting(1);
                    }

                    // The portfolio update runs only when default settings are not yet set;
                    // otherwise the reporter just started is disabled straight away.
                    if (!_userCurrentSettings.AreDefaultSettingsSet)
                    {
                        await BeginPortfolioUpdateAsync(portfolioUpdateProgress);
                    }
                    else
                    {
                        _progressReporterService.Disable();
                    }
                }

                WasUserLoggedInDuringTheCurrentSession = true;
                // Messages go out only after a successful save. An exception earlier skips them
                // and propagates to the caller.
                _messenger.Send(MessageKeys.NewsListChanged);
                _messenger.Send(MessageKeys.UserLoggedStateChanged);

                if (_authenticationManager.IsUserLoggedIn)
                {
                    _notificationService.MarkAsDirty();
                }
            }
            finally
            {
                IsSyncingUserData = false;
            }
        }

        public async Task BeginPortfolioUpdateAsync(Tuple<Progress<Download.DownloadBytesProgress>,
            Progress<UpdateJobProgress>> progress)
        {
            try
            {
                // Favorites are cleared before the update starts, so they are gone even if the
                // update then fails.
                await FavoriteDocumentsService.ClearFavoriteDocuments(false);
                await _updateService.UpdateAsync(UpdateType.PortfolioUpdate, progress.Item1, progress.Item2, CancellationToken.None);
            }
            catch (NetworkException)
            {
                DisplayErrorNoConnectionPopup();
            }
            catch (HttpRequestException)
            {
                DisplayErrorNoConnectionPopup();
            }
            catch (WebException)
            {
                DisplayErrorNoConnectionPopup();
            }
            catch (TaskCanceledException) { }
            catch (Exception exception)
            {
                // Any other failure is reported together with app and device details, and then the
                // generic sync-failed alert is shown.
                var errorData = new ErrorTrackData(NetworkManagerGateway.GetVersion(), NetworkManagerGateway.GetApplicationId(),
                    $"EXCEPTION in BeginPortfolioUpdateAsync: {exception} Stack trace: {exception.StackTrace}", NetworkManagerGateway.GetCountryCode(), NetworkManagerGateway.GetLanguageCode(),
                    NetworkManagerGateway.GetOsVersion(), NetworkManagerGateway.GetDeviceModel(), NetworkManagerGateway.GetDeviceManufacturer());

                ErrorSenderGateway.Send(errorData);

                await _popupManager.DisplayAlert("Error_Title".Localize(),
                    "Error_PortfolioSyncFailed".Localize(), "Error_Ok".Localize());
            }
            finally
            {
                // Disables reporting on success and on every failure path.
                _progressReporterService.Disable();
            }
        }

        private void DisplayErrorNoConnectionPopup()
        {
            _popupManager.DisplayAlert("Error_Title".Localize(),
                "Error_NoConnection".Localize(), "Error_Ok".Localize());
        }

        /// <summary>
        /// For example, ?token=t1&amp;username=Name&amp;userid=42&amp;email=e yields token t1,
        /// FullUsername Name, UserId 42 and Username e. Without a non-empty token the result is
        /// null. When a token is present, userid must also be present and numeric, because
        /// int.Parse throws otherwise.
        /// </summary>
        public LoginResult CreateLoginResult(Uri uri)
        {
            var authenticationToken = uri.GetQueryParameterValue(TokenParameterName);

            if (string.IsNullOrEmpty(authenticationToken))
            {
                return null;
            }

            var username = uri.GetQueryParameterValue(UsernameParameterName);
            var userId = uri.GetQueryParameterValue(UserIdParameterName);
            var email = uri.GetQueryParameterValue(EmailParameterName);
            return new LoginResult
            {
                ClientAuthenticationToken = authenticationToken,
                FullUsername = username,
                UserId = int.Parse(userId),
                Username = email
            };
        }
    }
}

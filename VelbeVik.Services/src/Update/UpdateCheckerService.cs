/*
 * Periodically checks for content updates and either installs them automatically or marks them as
 * available, publishing the result through two events. StartService waits 20 seconds, then loops
 * forever: on UWP it queues an UpdateCheckerBackgroundTask, and elsewhere it calls
 * UpdateCheckerLoop directly, pausing 60 seconds after each pass. UpdateStatus and the two
 * progress fields are shared state. The progress reporter's events and the UpdateCompleted message
 * overwrite them, and every UpdateStatus assignment raises ProgressChanged with the current
 * progress pair.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using VelbeVik.Services.BackgroundTaskManager;
using VelbeVik.Services.ClientSettings;
using VelbeVik.Services.Download;
using VelbeVik.Services.Language;
using VelbeVik.Services.Network;
using VelbeVik.Services.Notification;
using VelbeVik.Services.ProgressReporter;
using VelbeVik.Services.Update.Model;
using VelbeVik.Services.UserProfile;
using VelbeVik.Services.Utilities.Messaging;

namespace VelbeVik.Services.Update
{
    public partial class UpdateCheckerService : IUpdateCheckerService
    {
        /// <summary>
        /// Wait before the first check, counted from when StartService launches the loop.
        /// </summary>
        private readonly TimeSpan _initialDelay = TimeSpan.FromSeconds(20);
        /// <summary>
        /// Pause after each pass ends, so passes start 60 seconds plus the pass duration apart.
        /// </summary>
        private readonly TimeSpan _checkingPeriod = TimeSpan.FromSeconds(60);
        private readonly IMessenger _messenger;
        private readonly IPopupManager _popupManager;
        private readonly IUpdateService _updateService;
        private readonly INetworkManager _networkManager;
        private readonly IUserProfileService _userProfileService;
        private readonly INotificationService _notificationService;

        private readonly IProgressReporterService _progressReporterService;
        /// <summary>
        /// Last values from the progress reporter, sent with every ProgressChanged event together
        /// with the status.
        /// </summary>
        private double _downloadProgress;
        private double _updateJobsProgress;
        private ContentStatus _updateStatus;
        private CancellationTokenSource _cts;

        public UpdateCheckerService(
            IUpdateService updateService,
            INetworkManager networkManager,
            INotificationService notificationService,
            IUserProfileService userProfileService,
            IProgressReporterService progressReporterService,
            IMessenger messenger,
            IPopupManager popupManager)
        {
            _messenger = messenger;
            _popupManager = popupManager;
            _updateService = updateService;
            _networkManager = networkManager;
            _userProfileService = userProfileService;
            _notificationService = notificationService;
            _progressReporterService = progressReporterService;
            // While the reporter is enabled the status is UpdateInProgress, which makes
            // UpdateCheckerLoop skip its check. Disabling it restores the status from the last
            // fetched content data.
            progressReporterService.EnabledStateChanged += (sender, enabled) =>
            {
                if (enabled)
                {
                    SetUpdateOn();
                }
                else
                {
                    SetUpdateOff();
                }
            };
            progressReporterService.ProgressChanged += (sender, progress) =>
            {
                // The reporter's pair is stored first, so the raised event and any later status
                // change carry these values.
                _downloadProgress = progress.Item1;
                _updateJobsProgress = progress.Item2;
                RaiseProgressChanged();
            };
            // A completed update reported elsewhere resets the status to UpToDate, which lets the
            // periodic check run again.
            messenger.Subscribe(this, MessageKeys.UpdateCompleted, OnUpdateCompleted);
        }

        /// <summary>
        /// False for both UpToDate and UpdateInProgress.
        /// </summary>
        public bool IsUpdateAvailable => UpdateStatus == ContentStatus.UpdateAvailable;

        public ContentStatus UpdateStatus
        {
            get => _updateStatus;
            // Raises ProgressChanged on every assignment, even when the value is unchanged, so
            // listeners get the status and progress together.
            set
            {
                _updateStatus = value;
                RaiseProgressChanged();
            }
        }

        public event EventHandler<UpdateProgressEventsArgs> ProgressChanged;

        public event EventHandler<bool> UpdateAvailablePropertyChanged;

        public void StartService()
        {
            // Connectivity is checked only at call time. When offline, nothing is scheduled and
            // this method does not retry.
            if (!_networkManager.IsConnected)
            {
                return;
            }
            // The loop has no exit condition, and the returned task is discarded without being
            // awaited.
            _ = Task.Factory.StartNew(async () =>
            {
                await Task.Delay(_initialDelay);

                while (true)
                {
                    // On UWP each pass adds a new task factory instead of checking inline. The
                    // 60-second delay still follows, so a task is added every minute.
                    if (Xamarin.Forms.Device.RuntimePlatform == global::Xamarin.Forms.Device.UWP)
                    {
                        Resolver.Resolve<IBackgroundTaskManager>().Add(() =>
                        {
                            return new UpdateCheckerBackgroundTask(this);
                        });
                    }
                    else
                    {
                        await UpdateCheckerLoop();
                    }

                    await Task.Delay(_checkingPeriod);
                }
            });
        }

        public async Task UpdateCheckerLoop()
        {
            // Skips the check while the update service is updating, while an update is in
            // progress, or once an update is already known to be available. After UpdateAvailable
            // is set, checks stop until another path changes the status.
            if (!_updateService.IsDuringUpdate &&
                UpdateStatus != ContentStatus.UpdateAvailable &&
                UpdateStatus != ContentStatus.UpdateInProgress)
            {
                // Network, download, HTTP and web failures, whether thrown directly or wrapped in
                // an AggregateException, are swallowed so the next pass simply retries. Any other
                // exception propagates.
                try
                {
                    await _updateService.RefreshContentAvailableDataAsync();
                    var contentAvailableData = _updateService.ContentAvailableData;
                    // Null data counts as up to date. An update exists if the content flag is set
                    // or any document update is listed.
                    if (contentAvailableData != null && (contentAvailableData.ContentUpdateAvailable || contentAvailableData.DocumentUpdates.Any()))
                    {
                        var updateSettings = _userProfileService.GetAutomaticUpdateType();
                        // Every automatic setting installs the update. Manual only marks it
                        // available.
                        if (updateSettings != AutomaticUpdateType.Manual)
                        {
                            // Content is always requested. For example, a content size of 500 with
                            // document updates of 100 and 50 gives 650 under ContentAndDocuments
                            // and 500 under any other automatic setting.
                            long updatePackageSize = contentAvailableData.ContentUpdateSize;
                            var config = new PartialUpdateConfig
                            {
                                UpdateContent = true
                            };

                            if (updateSettings == AutomaticUpdateType.ContentAndDocuments)
                            {
                                updatePackageSize += contentAvailableData.DocumentUpdates.Sum(item => item.Size);
                                config.UpdateDocuments = true;
                                config.DocumentsForUpdate = contentAvailableData.DocumentUpdates
                                    .Select(documentUpdate => documentUpdate.UpdatedDocument).ToList();
                            }

                            await PerformPartialUpdateAsync(updatePackageSize, config);
                            // No status is set here, because the reporter's enabled events and the
                            // UpdateCompleted message drive it.
                            _messenger.Send(MessageKeys.AutomaticUpdateFinished);
                        }
                        else
                        {
                            UpdateStatus = ContentStatus.UpdateAvailable;
                        }
                    }
                    else
                    {
                        UpdateStatus = ContentStatus.UpToDate;
                    }
                    // Raised after every completed check, including automatic installs, using
                    // whatever status holds at this point.
                    UpdateAvailablePropertyChanged?.Invoke(this, IsUpdateAvailable);

                    if (_networkManager.IsConnected)
                    {
                        await _notificationService.RegisterOrUpdate(false);
                    }
                }
                catch (Exception e) when (
                    e is NetworkException ||
                    e is DataDownloadException ||
                    e is HttpRequestException ||
                    e is WebException ||
                    e is AggregateException ae && ae.InnerExceptions.Any(ie =>
                        ie is NetworkException ||
                        ie is DataDownloadException ||
                        ie is HttpRequestException ||
                        ie is WebException))
                {
                }
            }
        }

        /// <summary>
        /// Runs the automatic update in the background, reporting progress against the given size.
        /// </summary>
        private async Task PerformPartialUpdateAsync(long updatePackageSize, PartialUpdateConfig config)
        {
            // The two items StartReporting returns for the total size are passed straight through
            // as UpdateAsync's progress arguments, and the update cannot be cancelled.
            var progress = _progressReporterService.StartReporting(updatePackageSize);
            await _updateService.UpdateAsync(UpdateType.PartialUpdate, progress.Item1, progress.Item2, System.Threading.CancellationToken.None, config, true);
        }

        private async Task ShowNoConnectionPopupAsync()
        {
            // Shows a single-button alert whose texts are looked up by localization key.
            await _popupManager.DisplayAlert(
                title: LanguageExtensions.Localize("MessageBox_NotOnlineTitle"),
                body: LanguageExtensions.Localize("MessageBox_NotOnlineContent"),
                okButtonText: LanguageExtensions.Localize("MessageBox_NotOnlineOkButton"));
        }

        private void CancelUpdate()
        {
            // Always stops listening for FatalException. The token is cancelled only if one exists
            // and has not already been cancelled, so repeated calls are harmless.
            _messenger.Unsubscribe(this, MessageKeys.FatalException);
            if (_cts != null && !_cts.IsCancellationRequested)
            {
                _cts.Cancel();
            }
        }

        private void OnUpdateCompleted(IMessenger obj)
        {
            UpdateStatus = ContentStatus.UpToDate;
            // Passes false directly, which matches IsUpdateAvailable for UpToDate.
            UpdateAvailablePropertyChanged?.Invoke(this, false);
        }

        private void SetUpdateOn()
        {
            UpdateStatus = ContentStatus.UpdateInProgress;
            // Reports no update available while one is running, so listeners don't offer a second
            // update.
            UpdateAvailablePropertyChanged?.Invoke(this, false);
        }

        private void SetUpdateOff()
        {
            // Only the content flag is considered. Data listing document updates alone, with the
            // flag false, yields UpToDate.
            UpdateStatus = _updateService.ContentAvailableData?.ContentUpdateAvailable == true
                ? ContentStatus.UpdateAvailable
                : ContentStatus.UpToDate;
            // Only download progress is reset. The setter above has already raised ProgressChanged
            // with the old value, so listeners see zero only on the next event.
            _downloadProgress = 0;
            UpdateAvailablePropertyChanged?.Invoke(this, IsUpdateAvailable);
        }

        private void RaiseProgressChanged()
        {
            // A new args object is created for each event, capturing both values at the moment of
            // raising.
            ProgressChanged?.Invoke(this, new UpdateProgressEventsArgs(_downloadProgress, _updateJobsProgress));
        }
    }
}

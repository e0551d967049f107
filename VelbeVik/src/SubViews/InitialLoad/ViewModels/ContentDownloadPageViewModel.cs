/*
 * Runs the initial content download screen and reports its progress to the view through properties
 * and events. OnNavigatedTo stores the navigation parameters, snapshots the user's country,
 * language and business stream, and creates the cancellation source; the view then calls
 * StartUpdate. StartUpdate fetches seed data if needed, builds the progress reporters, and runs
 * the initial update. On UWP the update runs as a background task, and UpdateBackgroundTaskEnded
 * handles the result when the end message arrives; other platforms run it inline. Both paths share
 * the same outcome handling: success switches the application mode, cancellation restores the
 * backed-up settings, and other failures log and raise UpdateFailed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VelbeVik.Base.GenericViewModel;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Navigator;
using VelbeVik.Services.AhEvents;
using VelbeVik.Services.Base.Repository;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.BackgroundTaskManager;
using VelbeVik.Services.ClientSettings;
using VelbeVik.Services.Document;
using VelbeVik.Services.Download;
using VelbeVik.Services.Interfaces;
using VelbeVik.Services.Language;
using VelbeVik.Services.Network;
using VelbeVik.Services.StartupAndConfig;
using VelbeVik.Services.Tracking;
using VelbeVik.Services.Update;
using VelbeVik.Services.Update.Helpers;
using VelbeVik.Services.Update.Model;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Utilities.Messaging;
using VelbeVik.Services.Utilities.Url;
using VelbeVik.SubViews.InitialLoad.CarouselItems;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Image;
using DRAVEVIO.DRASALIN.Common.Enums;
using DRAVEVIO.DRASALIN.Common.Gateways;
using DRAVEVIO.DRASALIN.Common.Helper;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using Xamarin.Forms;

namespace VelbeVik.SubViews.InitialLoad.ViewModels
{
    /// <summary>
    /// Implements INavigable so the navigator hands its parameter to OnNavigatedTo. That call must
    /// come before StartUpdate: until then _cts is null and StartUpdate returns without doing
    /// anything.
    /// </summary>
    public class ContentDownloadPageViewModel : ViewModelBase, INavigable
    {
        #region Fields

        private readonly IDownloadInformationCalculationService _downloadInformationCalculationService;
        private readonly ILanguageTranslationsService _languageTranslationsService;
        private readonly IApplicationModeResolver _modeResolver;
        private readonly INavigator _navigator;
        private readonly IMessenger _messenger;
        private readonly INetworkManager _networkManager;
        private readonly IUserCurrentSettings _userCurrentSettings;
        private readonly VmServices.Rate.IRateRequestService _rateRequestService;
        private readonly IUnitOfWorkFactory _unitOfWorkFactory;
        private readonly IUpdateService _updateService;
        private readonly IUrlGenerator _urlGenerator;
        private readonly IAhEventUpdater _ahEventUpdater;
        private readonly ITrackingService _trackingService;
        /// <summary>
        /// Shared by StartUpdate, the cancel command's CanExecute and OnViewDisappearing. A
        /// cancelled source cannot be reset, so OnNavigatedTo and RetryCommandAction each create a
        /// new one.
        /// </summary>
        private CancellationTokenSource _cts;
        /// <summary>
        /// Settings snapshot taken in OnNavigatedTo and written back by TryRestoreRetryLanguage, so
        /// a retry runs with the values that were current when the page was entered.
        /// </summary>
        private string _retryCountry;
        private string _retryLanguage;
        private BusinessStream _retryBusinessStream;
        /// <summary>
        /// Null or 0 means the size is unknown and CreateProgressReporter asks the update service
        /// for it; a fetched value is kept for later retries.
        /// </summary>
        private int? _totalUpdateSize;
        /// <summary>
        /// Set only after a successful update, before navigation starts, so the disappearance
        /// caused by that navigation does not cancel anything in OnViewDisappearing.
        /// </summary>
        private bool _updateComplete;
        /// <summary>
        /// Set when the view disappears mid-download, so the cancellation handling does not try to
        /// navigate away a second time.
        /// </summary>
        private bool _backPressed;
        private bool _trackDistributor;
        private readonly BranchService _branchService;

        /// <summary>
        /// Copied from the navigation parameter in OnNavigatedTo; keeps its previous value when no
        /// ContentDownloadPageNavigationParameter is passed.
        /// </summary>
        public bool IsUpdateFromSettings;

        #endregion

        #region Propertis

        public UpdateJobProgress UpdateJobProgress { get; set; }

        /// <summary>
        /// Holds the last non-empty StartedJobName, so a progress report without a job name does
        /// not blank the displayed job.
        /// </summary>
        public string CurrentUpdateJob { get; set; }

        /// <summary>
        /// Can execute only while _cts exists and has not been cancelled; CancelAction refreshes
        /// this state through ChangeCanExecute.
        /// </summary>
        public DelegateCommand CancelCommand { get; }

        public DelegateCommand CloseCommand { get; }

        /// <summary>
        /// Can execute only while IsDuringRetry is false; RetryCommandAction also checks the flag
        /// itself before setting it.
        /// </summary>
        public DelegateCommand RetryCommand { get; }
        public bool IsDuringRetry { get; set; }

        public IEnumerable CarouselItems { get; set; }

        /// <summary>
        /// Replaced on the main thread for each byte-progress report, just before ProgressChanged
        /// is raised.
        /// </summary>
        public DownloadInformation DownloadInformation { get; set; }

        #endregion

        #region Constructors

        public ContentDownloadPageViewModel(INavigator navigator,
                                            INetworkManager networkManager,
                                            VmServices.Rate.IRateRequestService rateRequestService,
                                            IUserCurrentSettings userCurrentSettings,
                                            IUnitOfWorkFactory unitOfWorkFactory,
                                            IUpdateService updateService,
                                            IUrlGenerator urlGenerator,
                                            IApplicationModeResolver modeResolver,
                                            IMessenger messenger,
                                            ILanguageTranslationsService languageTranslationsService,
                                            IDownloadInformationCalculationService downloadInformationCalculationService,
                                            IAhEventUpdater ahEventUpdater, ITrackingService trackingService, BranchService branchService)
        {
            _navigator = navigator;
            _messenger = messenger;
            _networkManager = networkManager;
            _rateRequestService = rateRequestService;
            _unitOfWorkFactory = unitOfWorkFactory;
            _updateService = updateService;
            _urlGenerator = urlGenerator;
            _modeResolver = modeResolver;
            _languageTranslationsService = languageTranslationsService;
            _downloadInformationCalculationService = downloadInformationCalculationService;
            _ahEventUpdater = ahEventUpdater;
            _trackingService = trackingService;

            // Runs in the constructor so the calculation service is initialised before any
            // progress report calls GetDownloadInformation.
            _downloadInformationCalculationService.Init(true);
            _branchService = branchService;
            
            _userCurrentSettings = userCurrentSettings;
            CloseCommand = new DelegateCommand(CloseCommandAction);

            RetryCommand = new DelegateCommand(RetryCommandAction, () => IsDuringRetry == false);

            CancelCommand = new DelegateCommand(
            arg =>
            {
                CancelAction();
            },
            arg =>
            {
                return _cts != null && _cts.IsCancellationRequested == false;
            });

            // Lets other code cancel the download through the messenger; OnViewDisappearing
            // removes this subscription.
            _messenger.Subscribe(this, MessageKeys.ContentDownloadPage_CancelUpdateInPage, m => CancelAction());

            // Built once per view model, with localised titles resolved in the language active at
            // construction time.
            CarouselItems = new List<ICarouselItem>
                {
                    new MultipleImageCarouselItem()
                    {
                        Title = "WelcomePageCarousel_Products_Title".Localize(),
                        Subtitle = "WelcomePageCarousel_Products_Subtitle".Localize(),
                        Images = new ScalableIcon[]
                        {
                            new ScalableIcon(SvgImageProvider.CarouselProductsImage2, SvgImageProvider.CarouselProductsImageSmall2),
                            new ScalableIcon(SvgImageProvider.CarouselProductsImage3, SvgImageProvider.CarouselProductsImageSmall3),
                            new ScalableIcon(SvgImageProvider.CarouselProductsImage1, SvgImageProvider.CarouselProductsImageSmall1),
                            new ScalableIcon(SvgImageProvider.CarouselProductsImage4, SvgImageProvider.CarouselProductsImageSmall4),
                            new ScalableIcon(SvgImageProvider.CarouselProductsImage0, SvgImageProvider.CarouselProductsImageSmall0)
                        }
                    },
                    new SingleImageCarouselItem()
                    {
                        Image = new ScalableIcon(SvgImageProvider.CarouselEventsImage0, SvgImageProvider.CarouselEventsImageSmall0),
                        Title = "WelcomePageCarousel_Events_Title".Localize(),
                        Subtitle = "WelcomePageCarousel_Events_Subtitle".Localize()
                    },
                    new SingleImageCarouselItem()
                    {
                        Image = new ScalableIcon(SvgImageProvider.CarouselSupportImage, SvgImageProvider.CarouselSupportImageSmall),
                        Title = "WelcomePageCarousel_Support_Title".Localize(),
                        Subtitle = "WelcomePageCarousel_Support_Subtitle".Localize()
                    },
                    new SingleImageCarouselItem()
                    {
                        Image = new ScalableIcon(SvgImageProvider.CarouselServiceImage, SvgImageProvider.CarouselServiceImageSmall),
                        Title = "WelcomePageCarousel_Service_Title".Localize(),
                        Subtitle = "WelcomePageCarousel_Service_Subtitle".Localize()
                    },
                    new MultipleImageCarouselItem()
                    {
                         Title = "WelcomePageCarousel_Solutions_Title".Localize(),
                         Subtitle = "WelcomePageCarousel_Solutions_Subtitle".Localize(),
                         Images = new ScalableIcon[]
                        {
                            new ScalableIcon(SvgImageProvider.CarouselSolutionsImage0, SvgImageProvider.CarouselSolutionsImageSmall0),
                            new ScalableIcon(SvgImageProvider.CarouselSolutionsImage1, SvgImageProvider.CarouselSolutionsImageSmall1),
                            new ScalableIcon(SvgImageProvider.CarouselSolutionsImage2, SvgImageProvider.CarouselSolutionsImageSmall2)
                        },
                    },
                    new SingleImageCarouselItem()
                    {
                        Image = new ScalableIcon(SvgImageProvider.CarouselNewsImage, SvgImageProvider.CarouselNewsImageSmall),
                        Title = "WelcomePageCarousel_News_Title".Localize(),
                        Subtitle = "WelcomePageCarousel_News_Subtitle".Localize()
                    }
                };
        }

        #endregion

        #region Methods

        /// <summary>
        /// A parameter of any other type leaves the tracking flag, size and settings flag
        /// unchanged. A fresh cancellation source is created on every call, replacing any earlier
        /// one. Returns an already completed task.
        /// </summary>
        public Task OnNavigatedTo(object parameterObj)
        {
            if (parameterObj is ContentDownloadPageNavigationParameter navParam)
            {
                _trackDistributor = navParam.TrackDistributor;
                _totalUpdateSize = navParam.TotalUpdateSize;
                IsUpdateFromSettings = navParam.IsUpdateFromSettings;
            }
            // Snapshot used by TryRestoreRetryLanguage when the user retries.
            _retryLanguage = _userCurrentSettings.Language;
            _retryCountry = _userCurrentSettings.Country;
            _retryBusinessStream = _userCurrentSettings.BusinessStream;

            _cts = new CancellationTokenSource();
            return Task.FromResult(false);
        }

        public event EventHandler ProgressChanged;


        public event EventHandler UpdateJobProgressChanged;

        public event EventHandler DataReady;

        public event EventHandler DownloadFinished;

        public event EventHandler UpdateFailed;

        public event EventHandler RetryUpdate;

        private void CancelAction()
        {
            // Clears the server-switch flag before cancelling. Because of this, the catch blocks
            // see the flag as false after a cancel and do not reset the stored server to NotSet;
            // only genuine errors do that.
            _userCurrentSettings.IsDuringServerSwitch = false;
            if (_cts != null)
            {
                _cts?.Cancel();
                // ChangeCanExecute is posted to the main thread because CancelAction can also run
                // from a messenger callback.
                Device.BeginInvokeOnMainThread(CancelCommand.ChangeCanExecute);

                // Cancelling is raised only when a source exists; a call before OnNavigatedTo does
                // nothing but clear the server-switch flag.
                Cancelling?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The connectivity check returns before IsDuringRetry is set, so the user can retry again
        /// once the device is back online.
        /// </summary>
        private async void RetryCommandAction()
        {
            if (_networkManager.IsConnected == false)
            {
                Device.BeginInvokeOnMainThread(async () => 
                {
                    await PopupManager.DisplayAlert("Error_Title".Localize(), "Error_NoConnection".Localize(), "Error_Ok".Localize());
                });
                return;
            }
            if (IsDuringRetry)
            {
                return;
            }
            IsDuringRetry = true;
            TryRestoreRetryLanguage();

            // During a server switch this writes the in-memory CurrentServer back to the client
            // settings store, where a failed attempt writes NotSet. The URL generator then
            // rebuilds its base address from those settings.
            if (_userCurrentSettings.IsDuringServerSwitch)
            {
                await SetCurrentServer(_userCurrentSettings.CurrentServer);

                _urlGenerator.UpdateBaseServerFromSettings();
            }

            // cancellation token source was initialized in OnNavigatedTo function.
            // However, OnNavigatedTo is not invoked when going back from TetheringNotDeployedView.
            _cts = new CancellationTokenSource();

            // The retry itself is left to RetryUpdate listeners; this method only prepares
            // settings, server and token.
            RetryUpdate?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Opens a unit of work for a single write. InsertOrReplace means repeated calls overwrite
        /// the one CurrentServer row, which is stored as the enum member's name.
        /// </summary>
        private async Task SetCurrentServer(ServerTypeEnum server)
        {
            using (var uow = _unitOfWorkFactory.Create())
            {
                var currentServerSetting = new ClientSettingsRepository(uow);
                await currentServerSetting.InsertOrReplace(new ClientSetting 
                {
                    Id = ClientSettingType.CurrentServer,
                    Value = server.ToString()
                });
            }
        }

        private void TryRestoreRetryLanguage()
        {
            // Skipped only when both country and language are empty. If just one of them is empty,
            // all three settings are still overwritten from the snapshot.
            if (string.IsNullOrEmpty(_retryCountry) && string.IsNullOrEmpty(_retryLanguage))
            {
                return;
            }

            _userCurrentSettings.Country = _retryCountry;
            _userCurrentSettings.Language = _retryLanguage;
            _userCurrentSettings.BusinessStream = _retryBusinessStream;
            // Reloaded so translations follow the restored language.
            _languageTranslationsService.ReloadCache();
        }

        /// <summary>
        /// Close leaves the failed page the same way a cancellation does: back on first run,
        /// otherwise by switching mode.
        /// </summary>
        private async void CloseCommandAction()
        {
            await ChangeViewAfterUpdateError();
        }

        public event EventHandler Cancelling;

        /// <summary>
        /// The size lookup uses CancellationToken.None, so the page token cannot cancel it;
        /// StartUpdate checks the token right after. If the size is still null after the lookup,
        /// GetValueOrDefault passes 0 to the processing unit.
        /// </summary>
        private async Task<Progress<DownloadBytesProgress>> CreateProgressReporter()
        {
            if (_totalUpdateSize == null || _totalUpdateSize == 0)
            {
                _totalUpdateSize = await _updateService.GetUpdateSizeAsync(true, CancellationToken.None);                
            }

            var t = new Progress<DownloadBytesProgress>();
            // The same unit instance receives every report, so any state it keeps lasts for the
            // whole update.
            var downloadProcessUnit = new DownloadProcessInformationUnit(_totalUpdateSize.GetValueOrDefault());

            t.ProgressChanged += (s, args) => 
            {
                downloadProcessUnit.GetDownloadProgress(args);
                UpdateDownloadProgress(downloadProcessUnit);
            };
            return t;
        }

        /// <summary>
        /// Each call creates a new reporter; StartUpdate and the background task each receive their
        /// own.
        /// </summary>
        private IProgress<UpdateJobProgress> CreateUpdateJobProgressReporter()
        {
            var t = new Progress<UpdateJobProgress>();
            t.ProgressChanged += (sender, args) => UpdateUpdateJobProgress(args);
            return t;
        }

        /// <summary>
        /// Builds a new DownloadUnit from the unit's totals when the posted action runs, not when
        /// it is queued. The view reads DownloadInformation in response to ProgressChanged, so the
        /// assignment must come first.
        /// </summary>
        private void UpdateDownloadProgress(DownloadProcessInformationUnit downloadProcessInformationUnit)
        {
            Device.BeginInvokeOnMainThread(() =>
            { 
                var downloadUnit = new DownloadUnit(downloadProcessInformationUnit.TotalUpdateSize, downloadProcessInformationUnit.TotalBytesDownloaded);
                DownloadInformation = _downloadInformationCalculationService.GetDownloadInformation(downloadUnit);
                ProgressChanged?.Invoke(this, EventArgs.Empty);
            });
        }

        private void UpdateUpdateJobProgress(UpdateJobProgress progress)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                UpdateJobProgress = progress;

                // Reports without a started job name update UpdateJobProgress but keep the
                // previous CurrentUpdateJob.
                if (!string.IsNullOrEmpty(progress.StartedJobName))
                {
                    CurrentUpdateJob = progress.StartedJobName;
                }

                UpdateJobProgressChanged?.Invoke(this, EventArgs.Empty);
            });
        }

        public async Task StartUpdate()
        {
            // Device sleep is turned off for the download. The inline path turns it back on at the
            // end of this method; the UWP path leaves that to UpdateBackgroundTaskEnded.
            Device.BeginInvokeOnMainThread(() => _networkManager.EnableSleep(false));

            var errorDetected = false;
            var cancelDetected = false;
            try
            {
                if (_cts == null)
                {
                    return;
                }

                var ct = _cts.Token;
                // These checkpoints stop the sequence between steps. A cancel during seed
                // acquisition or the size lookup throws OperationCanceledException here, and the
                // catch block treats it as a cancellation.
                ct.ThrowIfCancellationRequested();

                if (_updateService.IsSeedDataLoaded() == false)
                {
                    await _updateService.AcquireSeedDataAsync(ct);
                }
                ct.ThrowIfCancellationRequested();

                var progressHandler = await CreateProgressReporter();
               
                ct.ThrowIfCancellationRequested();
                // The end-message subscription is made before the task is added, so the task's
                // completion cannot be missed. The method returns at once; the outcome is handled
                // in UpdateBackgroundTaskEnded.
                if (Device.RuntimePlatform == Device.UWP)
                {
                    _messenger.Subscribe<LongRunningTaskEndedArgs>(this, MessageKeys.LongRunningTaskEnded, UpdateBackgroundTaskEnded);
                    var backgroundTaskManager = Resolver.Resolve<IBackgroundTaskManager>();
                    // The background task manager receives a factory, and the task it creates gets
                    // the same token, reporters and event updater as the inline path.
                    backgroundTaskManager.Add(
                        () => 
                            new UpdateBackgroundTask(_updateService, UpdateType.Initial, progressHandler, CreateUpdateJobProgressReporter(), ct, ahEventUpdater: _ahEventUpdater));
                    return;
                }
                else
                {
                    await _updateService.UpdateAsync(UpdateType.Initial, progressHandler, CreateUpdateJobProgressReporter(), ct);
                    await _ahEventUpdater.UpdateEvent();
                    // Set before DataReady and the mode change, so the navigation that follows
                    // does not count as leaving mid-download in OnViewDisappearing.
                    _updateComplete = true;                    

                    DataReady?.Invoke(this, EventArgs.Empty);

                    if (_trackDistributor)
                    {
                        TrackDistributorSelection();
                    }

                    RaiseDownloadFinished();
                    // The mode switch is posted to the main thread because it navigates.
                    Device.BeginInvokeOnMainThread(async () => { await ChangeAppMode(); });
                }
                // Cleared only on the success path; the catch blocks clear it only when
                // cancellation did.
                _userCurrentSettings.IsDuringServerSwitch = false;

            }
            catch (Exception ex)
            {
                // The token state, not the exception type, decides the branch: any exception
                // thrown after a cancel request counts as a cancellation. That branch restores
                // settings from the in-memory backup, reloads translations and reapplies
                // right-to-left layout.
                if (_cts !=null && _cts.IsCancellationRequested)
                {
                    await _userCurrentSettings.RestoreFromInMemoryBackup(true);
                    await _languageTranslationsService.ReloadCache();
                    AppConstants.IsRightToLeftAction(_userCurrentSettings);

                    cancelDetected = true;
                }
                else 
                {
                    // Every non-cancel failure is logged, but only a NetworkException shows the
                    // no-connection alert.
                    LogHelper.UpdateSimpleLog($"\n \n {ex} \n \n");
                    errorDetected = true;

                    if (ex is NetworkException)
                    {
                        await PopupManager.DisplayAlert("Error_Title".Localize(), "Error_NoConnection".Localize(), "Error_Ok".Localize());
                    }

                }

                // Reached in practice after errors, because CancelAction has already cleared the
                // flag. The stored server becomes NotSet until RetryCommandAction writes it back.
                if (_userCurrentSettings.IsDuringServerSwitch)
                {
                    await SetCurrentServer(ServerTypeEnum.NotSet);

                    _urlGenerator.UpdateBaseServerFromSettings();
                }
            }

            // UpdateFailed is raised after the catch, so logging, the alert and the server reset
            // are finished before the view changes state.
            if (errorDetected)
            {
                // here we use that event to change UpdateFailedView state because changing view context is not allowed here
                UpdateFailed?.Invoke(this, EventArgs.Empty);
            }

            // After a cancel the page navigates away unless it is already disappearing. After an
            // error it stays open so Close or Retry can be used.
            if (cancelDetected && _backPressed == false)
            {
                await ChangeViewAfterUpdateError();
            }
            Device.BeginInvokeOnMainThread(() => _networkManager.EnableSleep(true));
        }

        /// <summary>
        /// Filters by task name because other long-running tasks send the same message. It
        /// unsubscribes only after a match, so a retry's new subscription becomes the only one.
        /// </summary>
        private async void UpdateBackgroundTaskEnded(IMessenger messenger, LongRunningTaskEndedArgs taskArgs)
        {
            if (taskArgs.TaskName != "UpdateBackgroundTask")
            {
                return;
            }
            _messenger.Unsubscribe(this, MessageKeys.LongRunningTaskEnded);

            var cancelDetected = false;
            var errorDetected = false;
            try
            {
                if (taskArgs.IsCompleted)
                {
                    // Mirrors the inline success path of StartUpdate, except the event updater is
                    // not called here because it was handed to the background task.
                    _updateComplete = true;

                    

                    DataReady?.Invoke(this, EventArgs.Empty);

                    if (_trackDistributor)
                    {
                        TrackDistributorSelection();
                    }

                    RaiseDownloadFinished();
                    Device.BeginInvokeOnMainThread(async () => { await ChangeAppMode(); });

                }
                else
                {
                    // Rethrowing the task's exception sends a failed background run through the
                    // same catch logic as an inline exception.
                    throw taskArgs.Exception;
                }

                _userCurrentSettings.IsDuringServerSwitch = false;
            }
            catch (Exception ex)
            {
                if (_cts != null && _cts.IsCancellationRequested)
                {
                    await _userCurrentSettings.RestoreFromInMemoryBackup(true);
                    await _languageTranslationsService.ReloadCache();
                    AppConstants.IsRightToLeftAction(_userCurrentSettings);

                    cancelDetected = true;
                }
                else
                {
                    LogHelper.UpdateSimpleLog($"\n \n {ex} \n \n");
                    errorDetected = true;

                    if (ex is NetworkException)
                    {
                        await PopupManager.DisplayAlert("Error_Title".Localize(), "Error_NoConnection".Localize(), "Error_Ok".Localize());
                    }

                }

                if (_userCurrentSettings.IsDuringServerSwitch)
                {
                    await SetCurrentServer(ServerTypeEnum.NotSet);

                    _urlGenerator.UpdateBaseServerFromSettings();
                }

            }

            if (errorDetected)
            {
                // here we use that event to change UpdateFailedView state because changing view context is not allowed here
                UpdateFailed?.Invoke(this, EventArgs.Empty);
            }

            if (cancelDetected && _backPressed == false)
            {
                await ChangeViewAfterUpdateError();
            }
            Device.BeginInvokeOnMainThread(() => _networkManager.EnableSleep(true));
        }

        /// <summary>
        /// A missing IsSelectedDistributor setting counts as false. bool.Parse throws on any text
        /// other than True or False, and because both callers run this inside their try blocks,
        /// that would be handled as an update error.
        /// </summary>
        private void TrackDistributorSelection()
        {
            bool isDistributor = false;
            using (var uow = UnitOfWorkFactory.Create())
            {
                var value = new ClientSettingsRepository(uow).Get(ClientSettingType.IsSelectedDistributor);
                if (value != null)
                {
                    isDistributor = bool.Parse(value.Value);
                }
            }
            if (isDistributor)
            {
                // A distributor selection is reported both to Google Analytics and to the tracking
                // service.
                GoogleAnalyticsGateway.TrackAction(DRAVEVIO.DRASALIN.Common.Utilities.GoogleAnalytics.Actions.SelectAndDownloadContentDistributor, true.ToString());
                _trackingService.TrackEvent(EventsToTrack.DistributorSelected.GetDescription());
            }
        }

        /// <summary>
        /// Listeners may receive this more than once. For example, after a failure, Close raises
        /// it, and if the navigation then hides the view, OnViewDisappearing cancels and raises it
        /// again.
        /// </summary>
        public void RaiseDownloadFinished()
        {
            DownloadFinished?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Translations are reloaded before leaving. On first run the page navigates back;
        /// otherwise the application mode is resolved again and switched.
        /// </summary>
        private async Task ChangeViewAfterUpdateError()
        {
            RaiseDownloadFinished();
            await _languageTranslationsService.ReloadCache();
           
            if (_userCurrentSettings.IsApplicationFirstRun)
            {
                Device.BeginInvokeOnMainThread(async () => { await _navigator.NavigateBack(); });
            }
            else
            {
                Device.BeginInvokeOnMainThread(async () => { await ChangeAppMode(); });
            }
        }

        public override void OnViewAppearing()
        {
            base.OnViewAppearing();
            // Calls OnSleep on the rate and update-app request services while the page is shown;
            // OnViewDisappearing calls the matching OnResume.
            _rateRequestService.OnSleep();
            Resolver.Resolve<VmServices.UpdateApp.IUpdateAppRequestService>().OnSleep();
        }

        public override void OnViewDisappearing()
        {
            // Leaving while a download is still running counts as going back. _backPressed is set
            // before CancelAction, so the cancellation handling will not navigate a second time.
            if (_cts != null && _cts.IsCancellationRequested == false && _updateComplete == false)
            {
                _backPressed = true;
                CancelAction();
                RaiseDownloadFinished();
            }
            _rateRequestService.OnResume();
            Resolver.Resolve<VmServices.UpdateApp.IUpdateAppRequestService>().OnResume();
            // The constructor is the only place that subscribes, so after this the view model no
            // longer reacts to the cancel message, even if it appears again.
            _messenger.Unsubscribe(this, MessageKeys.ContentDownloadPage_CancelUpdateInPage);
        }

        private async Task ChangeAppMode()
        {
            // The branch name from BranchService is passed to the resolver, which chooses the mode
            // to switch to.
            var mode = await _modeResolver.ResolveInitialMode(_branchService.GetBranchName());
            await _navigator.ChangeApplicationMode(mode);
        }
        #endregion
    }

    #region Internal Classes

    /// <summary>
    /// Immutable parameter passed to OnNavigatedTo. A TotalUpdateSize of null or 0 makes the page
    /// ask the update service for the size.
    /// </summary>
    public class ContentDownloadPageNavigationParameter
    {
        public bool TrackDistributor { get; }

        public int? TotalUpdateSize { get; }

        public bool IsUpdateFromSettings { get; }

        public ContentDownloadPageNavigationParameter(bool trackDistributor, int? totalUpdateSize = null, bool isUpdateFromSettings = false)
        {
            TrackDistributor = trackDistributor;
            TotalUpdateSize = totalUpdateSize;
            IsUpdateFromSettings = isUpdateFromSettings;
        }
    }

    #endregion
}

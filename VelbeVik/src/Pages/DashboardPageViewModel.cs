/*
 * Backs the dashboard page: it starts background work when constructed, exposes the top bar model
 * and update state to the view, and picks the first root view once the page is ready. The content
 * view model is not stored here; it is forwarded to the top bar model. Update progress from the
 * update checker is re-raised through a weak event manager, so subscribers to ProgressChanged are
 * held weakly. A portfolio-data-changed message refreshes the top bar.
 */
using VelbeVik.Base.GenericViewModel;
using VelbeVik.Controls.TopBar;
using VelbeVik.Navigator;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.ClientSettings;
using VelbeVik.Services.Document;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Portfolio;
using VelbeVik.Services.Push;
using VelbeVik.Services.TaskManager;
using VelbeVik.Services.Update;
using VelbeVik.Services.Update.Model;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Utilities.Messaging;
using VelbeVik.VmServices.News;
using VelbeVik.VmServices.Portfolio;
using VelbeVik.Services.WhatsNew;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace VelbeVik.Pages
{
    public class DashboardPageViewModel : ViewModelBase
    {
        private readonly INavigator _navigator;
        private readonly IPushManager _pushManager;
        private readonly IUpdateService _updateService;
        private readonly IPresentationService _presentationService;
        private readonly IUpdateCheckerService _updateCheckerService;
        private readonly ILocalDocumentService _localDocumentService;

        public DashboardPageViewModel(INewsService newsService,
                               INavigator navigator,
                               IPresentationService presentationService,
                               IUpdateCheckerService updateCheckerService,
                               ILocalDocumentService localDocumentService,
                               IUpdateService updateService,
                               TopBarViewModel topBarViewModel,
                               IUnitOfWorkFactory unitOfWorkFactory,
                               IPortfolioSynchronizationService synchronizationService,
                               IMessenger messenger,
                               IPushManager pushManager)
        {
            _navigator = navigator;
            _pushManager = pushManager;
            _updateService = updateService;
            _presentationService = presentationService;
            _updateCheckerService = updateCheckerService;
            _localDocumentService = localDocumentService;

            TopBarModel = topBarViewModel;
            _updateCheckerService.StartService();
            // News loading and push initialization are handed to TaskManager.Run rather than
            // awaited, so the constructor does not wait for them.
            TaskManager.Run(async () => await newsService.LoadNews());

            messenger.Subscribe(this, MessageKeys.PortfolioDataChanged, m => Refresh());

            // The offline-sync setting is read in a short-lived unit of work and defaults to false
            // when absent. That unit of work is disposed before synchronization is started.
            bool syncEnabledSetting;
            using (var uow = unitOfWorkFactory.Create())
            {
                var settingsRepo = new ClientSettingsRepository(uow);
                syncEnabledSetting = settingsRepo.Get(ClientSettingType.OfflineSyncEnabled, false);
            }

            if (syncEnabledSetting)
            {
                synchronizationService.StartSynchronization();
            }

            TaskManager.Run(InitializePushManager);

            // Re-raises each progress change as this view model's ProgressChanged, with this
            // object as the sender.
            _updateCheckerService.ProgressChanged += (sender, args) => { WeakEventManager.InvokeHandlers("ProgressChanged", this, args); };
            // The command's can-execute state comes from the presentation service's CanResume.
            ResumeSalesModeCommand = new DelegateCommand(ResumeSalesModeCommandActionAsync, presentationService.CanResume);
        }

        public TopBarViewModel TopBarModel { get; }
        /// <summary>
        /// True while the navigator is at its root view.
        /// </summary>
        public bool IsInDashboardView => _navigator.IsInRoot;
        /// <summary>
        /// True only while an update is running and the navigator is not on the Provisioning view.
        /// </summary>
        public bool IsDuringUpdate => _updateService.IsDuringUpdate && _navigator.CurrentView != NavigationTypeKey.Provisioning;
        public DelegateCommand ResumeSalesModeCommand { get; }

        public ViewModelBase ContentViewModel
        {
            get => TopBarModel.ContentViewModel;
            set => TopBarModel.ContentViewModel = value;
        }

        public ContentStatus UpdateStatus => _updateCheckerService.UpdateStatus;

        public event EventHandler<UpdateProgressEventsArgs> ProgressChanged
        {
            // Handlers are stored weakly under the event name. Removal goes by the handler's
            // target object rather than the delegate itself.
            add => WeakEventManager.WeakSubscribe(value, "ProgressChanged");
            remove => WeakEventManager.Unsubscribe(value.Target, "ProgressChanged");
        }

        public bool IsPresentationPaused()
        {
            return _presentationService.Paused;
        }

        protected override async void OnPageReady()
        {
            // The flag is cleared once the cleanup finishes, so a later page-ready does not repeat
            // the cleanup unless the flag is set again.
            if (CleanupTemporaryFiles)
            {
                await _localDocumentService.CleanupTemporaryFiles();
                CleanupTemporaryFiles = false;
            }

            // What's New is the dashboard's first view while it is unseen (the start mode after an update).
            await _navigator.ShowRootView(Resolver.Resolve<IWhatsNewService>().IsSeen() ? NavigationTypeKey.Home : NavigationTypeKey.WhatsNew);
        }

        public bool CleanupTemporaryFiles { get; set; }

        public void Refresh()
        {
            TopBarModel.Refresh();
        }

        private async void ResumeSalesModeCommandActionAsync()
        {
            await _presentationService.Resume();
        }

        private async void InitializePushManager()
        {
            // Every attempt waits two minutes first. If the second attempt succeeds,
            // initialization completes about four minutes after start. When the push manager is
            // already initialized, no attempt is made.
            while (!_pushManager.Initialized)
            {
                await Task.Delay(TimeSpan.FromMinutes(2));
                await _pushManager.Initialize();
            }
        }
    }
}

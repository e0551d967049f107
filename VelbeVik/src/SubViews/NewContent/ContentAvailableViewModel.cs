/*
 * Backs the screen that offers pending content and document updates, lets the user choose which
 * sections to download, and manages the automatic update preference. OnNavigatedTo receives a
 * ContentAvailableData, filters its document updates through the local update cache, reads version
 * data from the client settings store, and builds one list for the content package and one for
 * documents. UpdateCommand checks connectivity on the main thread, navigates back and runs a
 * partial update built from the selected sections. It then sends a completion message when the
 * selection matched the offer. The automatic update choice is either shown read-only through the
 * version texts or, when it is off, edited through two flags that are saved as the view
 * disappears.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DRAVEVIO.DRASALIN.Common.Helper;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using VelbeVik.Base.GenericViewModel;
using VelbeVik.Navigator;
using VelbeVik.Services.BackgroundTaskManager;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.ClientSettings;
using VelbeVik.Services.Download;
using VelbeVik.Services.Document;
using VelbeVik.Services.Language;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Network;
using VelbeVik.Services.ProgressReporter;
using VelbeVik.Services.UserProfile;
using VelbeVik.Services.Update;
using VelbeVik.Services.Update.Model;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Utilities.Messaging;
using VelbeVik.SubViews.Settings;
using Xamarin.Forms;
using MessageKeys = VelbeVik.Services.Utilities.Messaging.MessageKeys;

namespace VelbeVik.SubViews.NewContent
{
    public partial class ContentAvailableViewModel : ViewModelBase, INavigable, IUpdateSectionViewModel
    {
        private readonly ILocalDocumentService _localDocumentService;
        private readonly IMessenger _messenger;
        private readonly INavigator _navigator;
        private readonly INetworkManager _networkManager;

        private readonly IPopupManager _popupManager;
        private readonly IProgressReporterService _progressReporterService;
        private readonly IUpdateService _updateService;
        /// <summary>
        /// Kept from navigation so NotifyUpdateCompleted can compare the user's selection with what
        /// was offered; it is null until OnNavigatedTo accepts a parameter.
        /// </summary>
        private ContentAvailableData _availableContent;
        /// <summary>
        /// Replaced by each PerformPartialUpdateAsync call; CancelUpdate cancels the most recent
        /// update through it.
        /// </summary>
        private CancellationTokenSource _cts;
        private readonly DelegateCommand _saveAutomaticUpdateSettingsCommand;


        public ContentAvailableViewModel(INavigator navigator, IUpdateService updateService, IMessenger messenger,
            IProgressReporterService progressReporterService, INetworkManager networkManager,
            ILocalDocumentService localDocumentService, IPopupManager popupManager, IUserProfileService userProfileService)
        {
            _messenger = messenger;
            _navigator = navigator;
            _popupManager = popupManager;
            _updateService = updateService;
            _networkManager = networkManager;
            _localDocumentService = localDocumentService;
            _progressReporterService = progressReporterService;

            ShowOfflineDocumentsCommand = new DelegateCommand(ShowOfflineDocumentsCommandAction);

            // The command can execute only while no update is running and at least one section is
            // selected. The selection flags raise no notifications, so CanExecute is refreshed by
            // the UpdateStateChanged message and by GetTotalUpdateSize.
            UpdateCommand = new DelegateCommand(
                async () => { await UpdateActionAsync(); },
                () => !_updateService.IsDuringUpdate && (SelectedNewContents || SelectedNewDocuments)
            );

            _messenger.Subscribe(this, MessageKeys.UpdateStateChanged, msg =>
            {
                Device.BeginInvokeOnMainThread(() => UpdateCommand.ChangeCanExecute());
            });

            // With automatic updates on, the screen shows the stored version and update texts and
            // refreshes them on every update state change. Otherwise the two selection flags are
            // seeded from the stored type for editing.
            if (userProfileService.GetAutomaticUpdateType() != AutomaticUpdateType.None)
            {
                IsAutomaticUpdateEnabled = true;
                UpdateApplicationInformation();

                _messenger.Subscribe(this, MessageKeys.UpdateStateChanged,
                    msg => Device.BeginInvokeOnMainThread(UpdateApplicationInformation));
            }
            else
            {
                InitializeAutomaticUpdatedSettings(userProfileService);

            }
            // Maps the flags to the stored type: automatic update off gives None, automatic with
            // documents gives ContentAndDocuments, and automatic alone gives ContentOnly. The
            // documents flag is ignored when automatic update is off.
            _saveAutomaticUpdateSettingsCommand = new DelegateCommand(async () =>
            {

                if (AutomaticUpdateIsSelected)
                {

                    await userProfileService.SetAutomaticUpdateType(AutomaticDocumentsUpdateIsSelected ? AutomaticUpdateType.ContentAndDocuments : AutomaticUpdateType.ContentOnly);
                }
                else
                {
                    await userProfileService.SetAutomaticUpdateType(AutomaticUpdateType.None);
                }
            });

        }



        public DateTime NewVersionDate { get; set; }
        public string NewContentVersion { get; set; }
        public string CurrentContentVersion { get; set; }
        public DateTime CurrentVersionDate { get; set; }
        public IEnumerable<DownloadableContent> AvailableContent { get; set; }
        public IEnumerable<DownloadableContent> AvailableDocuments { get; set; }
        public DelegateCommand ShowOfflineDocumentsCommand { get; }
        public bool SelectedNewContents { get; set; }
        public bool SelectedNewDocuments { get; set; }
        public DelegateCommand UpdateCommand { get; }
        public bool IsAutomaticUpdateEnabled { get; set; }
        public bool AutomaticUpdateIsSelected { get; set; }

        public bool AutomaticDocumentsUpdateIsSelected { get; set; }

        private void InitializeAutomaticUpdatedSettings(IUserProfileService userProfileService)
        {
            switch (userProfileService.GetAutomaticUpdateType())
            {
                case AutomaticUpdateType.ContentOnly:
                    AutomaticUpdateIsSelected = true;
                    break;
                case AutomaticUpdateType.ContentAndDocuments:
                    AutomaticUpdateIsSelected = true;
                    AutomaticDocumentsUpdateIsSelected = true;
                    break;
                default:
                    break;
            }
        }
        public Task OnNavigatedTo(object parameter)
        {
            // A missing or mistyped parameter leaves every list and version field untouched and
            // completes with false.
            var available = parameter as ContentAvailableData;
            if (available == null)
            {
                return Task.FromResult(false);
            }
            _availableContent = available;
            var availableDocumentUpdatesCache = _localDocumentService.DocumentsUpdateCache;

            // When the cache exists, only updates whose document id it contains are offered. This
            // replaces DocumentUpdates on the passed object itself, which NotifyUpdateCompleted
            // later reads.
            if(availableDocumentUpdatesCache != null)
            {
                available.DocumentUpdates = available.DocumentUpdates.Where(e => availableDocumentUpdatesCache.Contains(e.UpdatedDocument.DocumentId));
            }

            using (IUnitOfWork uow = Resolver.Resolve<IUnitOfWorkFactory>().Create())
            {
                var repo = new ClientSettingsRepository(uow);
                // Missing settings fall back to an empty version string or to DateTime.MinValue.
                CurrentContentVersion = repo.GetString(ClientSettingType.CURRENT_VERSION, string.Empty);
                CurrentVersionDate = repo.Get(ClientSettingType.CURRENT_VERSION_DATE, DateTime.MinValue);
                NewVersionDate = repo.Get(ClientSettingType.NEW_VERSION_DATE, DateTime.MinValue);
                NewContentVersion = repo.GetString(ClientSettingType.UPDATE_VERSION, string.Empty);
            }
            var content = new List<DownloadableContent>();

            var localizedUpdateText = "Content_UpdateSize".Localize();

            // The content package, when offered, is a single entry that starts selected and has no
            // DocumentForUpdate; that null is how CreateUpdateConfig tells it apart from
            // documents.
            if (available.ContentUpdateAvailable)
            {
                content.Add(new DownloadableContent
                {
                    Name = "DownloadableData_Content".Localize(),
                    Description = string.Format(CultureInfo.DefaultThreadCurrentUICulture, "{0} {1} {2}",
                        localizedUpdateText, SizeUtils.ConvertSize(available.ContentUpdateSize), NewVersionDate),
                    Size = available.ContentUpdateSize,
                    Selected = true
                });
            }
            var documents = new List<DownloadableContent>();

            foreach (var documentBo in available.DocumentUpdates)
            {
                var document = documentBo.UpdatedDocument;
                // Each document entry keeps its DocumentItem for the update config and shows the
                // document id and the size on two lines. It starts selected only if the update
                // marks it as preselected.
                documents.Add(new DownloadableContent
                {
                    Name = document.Title,
                    DocumentForUpdate = document,
                    Description = GetFormattedDocumentDescription(document.DravevioDocumentId, localizedUpdateText,
                        SizeUtils.ConvertSize(documentBo.Size)),
                    Size = documentBo.Size,
                    Date = documentBo.UpdatedDocument.ChangedDate,
                    Selected = documentBo.Preselected
                });
            }

            AvailableContent = content;
            AvailableDocuments = documents;
            return Task.FromResult(true);
        }


        public string AppVersion => _networkManager.GetVersion();

        public string ContentVersionText { get; private set; }
        public string ContentLastUpdatedText { get; private set; }
        public string LastUpdateText { get; private set; }
        public string LastUpdateSizeText { get; private set; }
        public event EventHandler UpdateStateChanged;

        private async void ShowOfflineDocumentsCommandAction()
        {
            await _navigator.ShowView(NavigationTypeKey.DownloadedDocuments);
        }

        public long GetTotalUpdateSize()
        {
            // Side effect: this re-evaluates UpdateCommand, so a view that calls it after a
            // selection change also enables or disables the button.
            UpdateCommand.ChangeCanExecute();

            // Sums whole sections rather than the per-entry Selected flags. With content of 10 and
            // documents of 5 and 7, selecting both gives 22, and selecting documents alone gives
            // 12.
            var size = 0L;
            if (SelectedNewContents && AvailableContent != null)
            {
                size += AvailableContent.Sum(x => x.Size);
            }

            if (SelectedNewDocuments && AvailableDocuments != null)
            {
                size += AvailableDocuments.Sum(x => x.Size);
            }
            return size;
        }

        private async Task UpdateActionAsync()
        {
            var tcs = new TaskCompletionSource<bool>();
            // The connection check and any popup run on the main thread. The awaited task
            // completes only on the connected path, so navigating back and updating happen only
            // after a successful check. An exception thrown there is rethrown at the await.
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    if (!_networkManager.IsConnected)
                    {
                        await ShowNoConnectionPopupAsync();
                        return;
                    }

                    tcs.SetResult(true);
                }
                catch (Exception exception)
                {
                    tcs.SetException(exception);
                }
            });

            await tcs.Task;

            await _navigator.NavigateBack();

            await PerformPartialUpdateAsync();

            NotifyUpdateCompleted();
        }

        private void NotifyUpdateCompleted()
        {
            // Completion is announced only when the selection matches the offer exactly. With
            // content and documents both available, choosing both sends the message, while
            // choosing only content does not. With no document updates, the documents flag must be
            // off.
            if (SelectedNewDocuments == _availableContent.DocumentUpdates.Any() &&
                SelectedNewContents == _availableContent.ContentUpdateAvailable)
            {
                _messenger.Send(MessageKeys.ApplicationUpdateComplete);
            }
        }

        private async Task ShowNoConnectionPopupAsync()
        {
            await _popupManager.DisplayAlert("MessageBox_NotOnlineTitle".Localize(),
                "MessageBox_NotOnlineContent".Localize(), "MessageBox_NotOnlineOkButton".Localize());
        }

        private string GetFormattedDocumentDescription(string description, string localizedUpdateText,
            string updateSizeWithUnit)
        {
            return string.Format(CultureInfo.DefaultThreadCurrentUICulture, "{0}\n{1} {2}",
                description, localizedUpdateText, updateSizeWithUnit);
        }

        /// <summary>
        /// Runs the update of the selected sections: the content, the documents, or both.
        /// </summary>
        private async Task PerformPartialUpdateAsync()
        {
            var selectedContent = new List<DownloadableContent>();
            if (SelectedNewContents && AvailableContent != null)
            {
                selectedContent.AddRange(AvailableContent);
            }

            if (SelectedNewDocuments && AvailableDocuments != null)
            {
                selectedContent.AddRange(AvailableDocuments);
            }

            // A fresh token source is stored before starting so that CancelUpdate can stop this
            // run.
            _cts = new CancellationTokenSource();
            await _updateService.UpdateAsync(UpdateType.PartialUpdate, null, null, _cts.Token, CreateUpdateConfig(selectedContent));
        }

        private void CancelUpdate()
        {
            _messenger.Unsubscribe(this, MessageKeys.LongRunningTaskEnded);
            // Cancels only once; before any update _cts is null and nothing happens.
            if (_cts != null && !_cts.IsCancellationRequested)
            {
                _cts.Cancel();
            }
        }

        private static PartialUpdateConfig CreateUpdateConfig(IReadOnlyList<DownloadableContent> selectedContent)
        {
            // Example: one content entry plus two documents yields UpdateContent true,
            // UpdateDocuments true and a list of the two DocumentItems. Documents alone give
            // UpdateContent false.
            var updateContent = selectedContent.Any(e => e.DocumentForUpdate == null);
            var downloadableContents = selectedContent.Where(e => e.DocumentForUpdate != null);
            var docsForUpdate = downloadableContents.Select(e => e.DocumentForUpdate).ToList();
            var updateDocs = docsForUpdate.Any();

            return new PartialUpdateConfig
            {
                UpdateContent = updateContent,
                UpdateDocuments = updateDocs,
                DocumentsForUpdate = docsForUpdate
            };
        }

        private void UpdateApplicationInformation()
        {
            using (IUnitOfWork uow = UnitOfWorkFactory.Create())
            {
                var repo = new ClientSettingsRepository(uow);
                var lastOnlineUpdate = repo.Get(ClientSettingType.LAST_CONTENT_UPDATE, DateTime.MinValue);
                // DateTime.MinValue, the stored default, is shown as the localized never text.
                LastUpdateText = FormatDateOrLocalizedFallback(lastOnlineUpdate, "Settings_LastUpdate_Never");

                var currentVersion = repo.Get(ClientSettingType.CURRENT_VERSION_DATE, DateTime.MinValue);
                ContentLastUpdatedText = FormatDateOrLocalizedFallback(currentVersion, "Settings_LastUpdate_Never");

                ContentVersionText = repo.GetString(ClientSettingType.CURRENT_VERSION, string.Empty);

                // The raw size string is shown as stored, or a dash if it is absent.
                LastUpdateSizeText = repo.GetString(ClientSettingType.CONTENT_UPDATE_SIZE_RAW, "-");
            }

            // Raised only after all four texts are set, so listeners read a consistent set.
            UpdateStateChanged?.Invoke(this, EventArgs.Empty);
        }

        private static string FormatDateOrLocalizedFallback(DateTime value, string fallback)
        {
            if (value == DateTime.MinValue)
            {
                return fallback.Localize();
            }

            // Other dates use the general short date and short time pattern of the UI culture.
            return value.SafeToString("g", CultureInfo.DefaultThreadCurrentUICulture);
        }

        public override void OnViewDisappearing()
        {
            base.OnViewDisappearing();
            // The edited preference is saved only in editing mode, that is, when automatic updates
            // were off at construction.
            if (!IsAutomaticUpdateEnabled)
            {
                _saveAutomaticUpdateSettingsCommand?.Execute(null);
            }
        }
    }
}

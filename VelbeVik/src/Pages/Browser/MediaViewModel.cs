/*
 * Drives the media page's document viewer through two ShowFile overloads. The catalogue overload
 * downloads the document when it is not offline yet, waits for the download manager to report the
 * end, and then looks up the local copy. The Guid overload looks up a local file directly. Both
 * end in ShowLocalDocument, which sets the source, path, media type, progress and menu actions and
 * raises the page's events. The commands act on that state, so Add, Edit and the external-app
 * commands do nothing until a document has been shown, and Close raises Closing before the modal
 * is closed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using DRAVEVIO.DRASALIN.CommunicationModel.Enum;
using VelbeVik.Base.ContextMenu;
using VelbeVik.Base.GenericViewModel;
using VelbeVik.Navigator;
using VelbeVik.Services.Document;
using VelbeVik.Services.Download;
using VelbeVik.Services.Download.AsyncManager;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Share;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Utilities.Messaging;
using VelbeVik.SubViews.Portfolios;
using VelbeVik.Utilities;
using Xamarin.Forms;
using VelbeVik.Services.Language;

namespace VelbeVik.Pages.Browser
{
    /// <summary>
    /// The document viewer shown in the media page: brings a catalogue document onto the device
    /// (or takes a file that is already there), reports the download's progress and tells the page
    /// which file to show and how.
    /// </summary>
    public class MediaViewModel : ViewModelBase
    {
        private readonly IDocumentService _documentService;
        private readonly ILocalDocumentService _localDocumentService;
        private readonly IDocumentSourceHelper _documentSourceHelper;
        private readonly IExternalAppOpener _externalAppOpener;
        private readonly INavigator _navigator;
        /// <summary>
        /// Raises DownloadCompeted when a download started through _documentService ends; ShowFile
        /// listens to it to learn the outcome.
        /// </summary>
        private readonly IWaitableDocumentDownloadManager _documentDownloadManager;

        /// <summary>
        /// Set only by the DocumentItem overload of ShowFile and left null otherwise; it decides
        /// whether AddToPortfolio is offered and whether AddCommand does anything.
        /// </summary>
        private DocumentItem _document;
        /// <summary>
        /// Replaced on every ShowLocalDocument call, with null when the lookup found nothing;
        /// IsCreatedByUser and EditCommand read it.
        /// </summary>
        private LocalDocumentBO _localDocument;
        private string _title;
        /// <summary>
        /// Start time of the current download; OnDownloadProgress measures elapsed time from it to
        /// derive speed.
        /// </summary>
        private DateTime _downloadStart;

        public MediaViewModel(IDocumentService documentService, ILocalDocumentService localDocumentService,
            IDocumentSourceHelper documentSourceHelper, IExternalAppOpener externalAppOpener, INavigator navigator,
            IPopupManager popupManager, IWaitableDocumentDownloadManager documentDownloadManager) : base(null, popupManager)
        {
            _documentService = documentService;
            _localDocumentService = localDocumentService;
            _documentSourceHelper = documentSourceHelper;
            _externalAppOpener = externalAppOpener;
            _navigator = navigator;
            _documentDownloadManager = documentDownloadManager;
        }

        public event EventHandler DocumentSourceChanged;
        public event EventHandler DocumentDownloadProgressChanged;
        public event EventHandler Closing;
        public event EventHandler MenuActionsChanged;
        public event EventHandler TitleChanged;

        /// <summary>
        /// The setter raises TitleChanged on every assignment, even when the value is unchanged.
        /// </summary>
        public string Title
        {
            get => _title;
            private set
            {
                _title = value;
                TitleChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Nothing downloaded yet: a progress of 0.
        /// </summary>
        public DownloadInformation DownloadInformation { get; private set; } = new DownloadInformation(0, 0, 1, TimeSpan.Zero);

        /// <summary>
        /// Null until a document has been shown.
        /// </summary>
        public WebViewSource DocumentSource { get; private set; }

        public MediaType? DocumentMedia { get; private set; }

        /// <summary>
        /// Only a UrlWebViewSource yields a path; for any other source this stays null, and the
        /// external-app commands then do nothing.
        /// </summary>
        public string FilePath { get; private set; }

        /// <summary>
        /// False while no local document is shown.
        /// </summary>
        public bool IsCreatedByUser => _localDocument?.IsCreatedByUser ?? false;

        public IEnumerable<MenuAction> MenuActions { get; private set; } = new MenuAction[0];

        /// <summary>
        /// Each read of a command property builds a new DelegateCommand instance.
        /// </summary>
        public DelegateCommand CloseCommand => new DelegateCommand(async () => await Close());

        public DelegateCommand OpenInExternalCommand => new DelegateCommand(async () => await OpenExternal(ActionType.Open));

        /// <summary>
        /// The external app is opened first; Close runs only after OpenFile's task completes.
        /// </summary>
        public DelegateCommand OpenInExternalAndCloseCommand => new DelegateCommand(async () =>
        {
            await OpenExternal(ActionType.Open);
            await Close();
        });

        public DelegateCommand SendEmailCommand => new DelegateCommand(async () => await OpenExternal(ActionType.Send));

        /// <summary>
        /// Adds the shown catalogue document to a portfolio; back from there returns to it.
        /// </summary>
        public DelegateCommand AddCommand => new DelegateCommand(async () =>
        {
            // A file shown by Guid has no catalogue document, so there is nothing to add.
            if (_document == null)
                return;
            await Close();
            await _navigator.ShowView(NavigationTypeKey.MySelection, new MySelectionViewParameter(DocumentsHelpers.CreatePortfolioItem(_document), true));
        });

        /// <summary>
        /// Opens the shown PDF in the page selector, which closes this viewer itself.
        /// </summary>
        public DelegateCommand EditCommand => new DelegateCommand(async () =>
        {
            // Both conditions are needed: the page selector receives the local document's Gid, and
            // the menu offers Edit only for PDFs.
            if (_localDocument != null && DocumentMedia == MediaType.Pdf)
                await _navigator.ShowView(NavigationTypeKey.PdfPageSelector, _localDocument.Gid);
        });

        /// <summary>
        /// Shows a catalogue document; it is downloaded first unless it is on the device already
        /// (the download manager runs it and reports when it ends).
        /// </summary>
        public async Task ShowFile(DocumentItem item, bool isExternalDocument = false)
        {
            // Stored before any download so that AddCommand and the AddToPortfolio menu action see
            // the document once it is shown.
            _document = item;
            Title = item.GetDisplayName();

            if (!_documentService.IsDocumentDownloadedOffline(item))
            {
                _downloadStart = DateTime.Now;
                // Progress<T> posts each report to the synchronization context captured here, so
                // OnDownloadProgress runs on the caller's context rather than on the download
                // thread.
                var progress = new Progress<DownloadBytesProgress>(OnDownloadProgress);
                var ended = new TaskCompletionSource<DownloadStatus>();
                // Completion events for other documents are ignored by comparing DocumentId.
                // TrySetResult keeps a repeated event for the same document from throwing.
                EventHandler<DocumentDownloadInfo> onEnded = (sender, info) =>
                {
                    if (info.DocumentId == item.DocumentId)
                        ended.TrySetResult(info.Status);
                };
                // Subscribed before the download starts, so an end event raised while
                // StartDownloadDocumentOfflineAsync is still running is not missed.
                _documentDownloadManager.DownloadCompeted += onEnded;
                var result = await _documentService.StartDownloadDocumentOfflineAsync(item, progress);
                // Only a successful start waits for the end event; a failed start is treated as
                // Error without waiting.
                var status = result == DocumentDownloadResult.Success ? await ended.Task : DownloadStatus.Error;
                // Unsubscribed once the status is known, so later downloads no longer reach this
                // closure.
                _documentDownloadManager.DownloadCompeted -= onEnded;
                // Any status other than Completed, including a failed start, shows the error alert
                // and then closes the viewer.
                if (status != DownloadStatus.Completed)
                {
                    await PopupManager.DisplayErrorAlert("MessageBox_CannotDownloadFile_Title".Localize());
                    // The navigator is busy until ShowFile returns, so the viewer closes after that.
                    Device.BeginInvokeOnMainThread(async () => await Close());
                    return;
                }
            }

            // The local copy is looked up by its Dravevio ids. If none is found, ShowLocalDocument
            // receives null and the page is left without a source.
            var localDocument = _localDocumentService.GetDocument(item.DravevioDocumentId, item.DravevioDocumentPartId);
            // The catalogue's FileExtension decides the media type instead of the local path's
            // extension.
            ShowLocalDocument(localDocument, item.FileExtension);
        }

        /// <summary>
        /// Shows a file that is on the device: a personal, created or imported document.
        /// </summary>
        public Task ShowFile(Guid guid)
        {
            // Runs synchronously and returns a completed task. A Guid that is not found gives a
            // null Title and nothing shown.
            var localDocument = _localDocumentService.GetDocumentByGuid(guid);
            Title = localDocument?.Name;
            ShowLocalDocument(localDocument, null);
            return Task.CompletedTask;
        }

        private void OnDownloadProgress(DownloadBytesProgress progress)
        {
            // Example: after 2 s with 1,000,000 of 5,000,000 bytes received, the speed is 500,000
            // bytes/s and the remaining time is 4,000,000 / 500,000 = 8 s.
            var elapsed = DateTime.Now - _downloadStart;
            // Zero elapsed time gives a speed of 0, and a speed of 0 gives a remaining time of
            // zero, so neither division is by zero.
            var speed = elapsed.TotalSeconds > 0 ? progress.BytesReceived / elapsed.TotalSeconds : 0;
            var remaining = speed > 0 ? TimeSpan.FromSeconds((progress.TotalBytes - progress.BytesReceived) / speed) : TimeSpan.Zero;
            DownloadInformation = new DownloadInformation(speed, progress.BytesReceived, progress.TotalBytes, remaining);
            DocumentDownloadProgressChanged?.Invoke(this, EventArgs.Empty);
        }

        private void ShowLocalDocument(LocalDocumentBO localDocument, string fileExtension)
        {
            // Stored even when null, so IsCreatedByUser and EditCommand see that nothing is shown.
            // The other properties keep their earlier values, and no event is raised.
            _localDocument = localDocument;
            if (localDocument == null)
            {
                return;
            }

            DocumentSource = _documentSourceHelper.OpenInWebView(localDocument.LocalPath, true);
            FilePath = (DocumentSource as UrlWebViewSource)?.Url;
            // An explicit extension wins; otherwise it is taken from the path, e.g.
            // "/docs/Report.PDF" gives ".PDF", which maps to Pdf.
            DocumentMedia = ToMediaType(fileExtension ?? Path.GetExtension(localDocument.LocalPath));
            // The size is passed as both received and total bytes, so the page shows a completed
            // progress for a file that is already local.
            DownloadInformation = new DownloadInformation(0, localDocument.Size, localDocument.Size, TimeSpan.Zero);

            // Open and Send are always offered. AddToPortfolio needs a catalogue document, and
            // Edit needs a PDF.
            var actions = new List<MenuAction> { MenuAction.OpenInExternalApp, MenuAction.SendEmail };
            if (_document != null)
                actions.Add(MenuAction.AddToPortfolio);
            if (DocumentMedia == MediaType.Pdf)
                actions.Add(MenuAction.Edit);
            MenuActions = actions;

            // Progress and menu are announced before the source, so the page has both when it
            // starts loading the document.
            DocumentDownloadProgressChanged?.Invoke(this, EventArgs.Empty);
            MenuActionsChanged?.Invoke(this, EventArgs.Empty);
            DocumentSourceChanged?.Invoke(this, EventArgs.Empty);
        }

        private static MediaType ToMediaType(string extension)
        {
            // TrimStart removes every leading dot and the case is lowered, e.g. ".PPTX" becomes
            // "pptx", which maps to Ppt; a null or unmatched extension gives Unknown.
            switch ((extension ?? string.Empty).TrimStart('.').ToLowerInvariant())
            {
                case "pdf": return MediaType.Pdf;
                case "htm":
                case "html": return MediaType.Html;
                case "ppt":
                case "pptx": return MediaType.Ppt;
                case "xls":
                case "xlsx": return MediaType.Xls;
                case "doc":
                case "docx": return MediaType.Doc;
                case "txt": return MediaType.Txt;
                case "rtf": return MediaType.Rtf;
                case "usdz": return MediaType.Usdz;
                case "mp4": return MediaType.Mp4;
                case "mov": return MediaType.Mov;
                case "avi": return MediaType.Avi;
                default: return MediaType.Unknown;
            }
        }

        /// <summary>
        /// Without a path nothing happens. The media type is passed as its enum name, e.g. "Pdf",
        /// or as null when no type has been set.
        /// </summary>
        private async Task OpenExternal(ActionType actionType)
        {
            if (!string.IsNullOrEmpty(FilePath))
                await _externalAppOpener.OpenFile(FilePath, DocumentMedia?.ToString(), actionType);
        }

        private async Task Close()
        {
            // Closing is raised synchronously before CloseModal is awaited, so listeners run while
            // the modal is still open.
            Closing?.Invoke(this, EventArgs.Empty);
            await _navigator.CloseModal();
        }
    }
}

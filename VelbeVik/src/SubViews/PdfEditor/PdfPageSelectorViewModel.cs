/*
 * Lets the user pick pages of a stored PDF while page thumbnails are rendered in the background.
 * OnNavigatedTo loads the document by Guid, and CreateDocument builds one unselected entry per
 * page before ProcessPages starts a run. In a run, a background task walks the PDF and queues each
 * page that has no stored image, while a worker loop takes queued pages, renders them, sets their
 * ImagePath and advances ReadyPages and Progress. The queue, the enqueue-finished flag and the
 * ready count are shared between these tasks and guarded by Sync. Each run gets a fresh
 * CancellationTokenSource, cancelled when the view disappears or the selection is saved; saving
 * hands one to fifty selected pages to the arrange view.
 */
using VelbeVik.Base.GenericViewModel;
using VelbeVik.Navigator;
using VelbeVik.Services;
using VelbeVik.Services.Document;
using VelbeVik.Services.FileSystem;
using VelbeVik.Services.Language;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Pdf;
using VelbeVik.Services.TaskManager;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Utilities.Messaging;
using VelbeVik.VmServices.Pdf;
using DRAVEVIO.DRASALIN.Common.Gateways;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Mivoza.Pdf;
using Mivoza.Pdf.Core.Exceptions;
using DRAVEVIO.DRASALIN.Common.Utilities.GoogleAnalytics;
using PdfPage = VelbeVik.Services.Pdf.PdfPage;

namespace VelbeVik.SubViews.PdfEditor
{
    public class PdfPageSelectorViewModel : ViewModelBase, INavigable, IBackable
    {
        private readonly INavigator _navigator;
        private readonly IPdfProcessorService _pdfProcessorService;
        private readonly IPdfPageService _pdfPageService;
        private readonly ILocalDocumentService _localDocumentService;
        private readonly IFileSystem _fileSystem;
        /// <summary>
        /// Static, so every instance of this view model locks the same object.
        /// </summary>
        private static readonly object Sync = new object();
        /// <summary>
        /// Holds pages that still need a thumbnail; EnqueueMissingPages fills it and
        /// CreateProcessingTask drains it, both enqueue and dequeue going through Sync.
        /// </summary>
        private readonly Queue<PdfPageQueueItem> _pdfPagesQueue;

        /// <summary>
        /// Replaced at the start of every run after the previous source is cancelled, so tokens
        /// captured by an older run stay cancelled.
        /// </summary>
        private CancellationTokenSource _cts;
        /// <summary>
        /// Set once the current run has finished enqueuing; access goes through Sync.
        /// </summary>
        private bool _enqueueCompleted;

        private IList<PdfPage> _pages;
        private int _readyPages;
        private int _totalPages;
        private double _progress;
        private string _documentName;

        public event EventHandler ProgressChanged;
        public event EventHandler UpdateTileNumbers;
        public event EventHandler<IList<PdfPage>> PagesLoaded;

        public PdfPageSelectorViewModel(INavigator navigator, IPdfProcessorService pdfProcessorService,
            IPdfPageService pdfPageService, ILocalDocumentService localDocumentService, IFileSystem fileSystem,
            IMessenger messenger)
        {
            _navigator = navigator;
            _pdfProcessorService = pdfProcessorService;
            _pdfPageService = pdfPageService;
            _localDocumentService = localDocumentService;
            _fileSystem = fileSystem;

            DocumentName = "EditDocument_Title".Localize();

            SaveCommand = new DelegateCommand(SaveCommandAction);
            SelectAllCommand = new DelegateCommand(SelectAllAction);
            UnselectAllCommand = new DelegateCommand(UnselectAllAction);

            // Replaced by a plain List in CreateDocument once the page count is known.
            Pages = new ObservableCollection<PdfPage>();
            _pdfPagesQueue = new Queue<PdfPageQueueItem>();

            _cts = new CancellationTokenSource();

            //register background  memory warning
            messenger.Subscribe(this, MessageKeys.ReceivedMemoryWarning, ReceiveMemoryWarning);
        }

        /// <summary>
        /// Runs on the main thread: it leaves the page, closes the modal and then shows the
        /// invalid-PDF alert, in that order.
        /// </summary>
        private void InvalidPdf()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                await _navigator.NavigateBack();
                await _navigator.CloseModal();
                await DisplayPopupInvalidPdf();
            });
        }

        private void ReceiveMemoryWarning(IMessenger messenger)
        {
            DelayProcessing();
        }

        public void DelayProcessing()
        {
        }

        public Task OnBackAsync()
        {
            // Reports true and completes with true at once; unlike OnViewDisappearing, it does not
            // cancel the rendering run.
            RaiseProcessingStateChanged(true);
            return Task.FromResult(true);
        }

        public Task OnNavigatedTo(object parameter)
        {
            // Without a Guid nothing is loaded and the task completes with false.
            if (!(parameter is Guid))
            {
                return Task.FromResult(false);
            }

            LocalDocument = _localDocumentService.GetDocumentByGuid((Guid)parameter);
            // Failures while counting pages or starting the run end in these handlers and send the
            // user back with the invalid-PDF alert.
            try
            {
                CreateDocument();
                _navigator.CloseModal();
            }
            catch (PdfException)
            {
                InvalidPdf();
            }
            catch (Exception)
            {
                InvalidPdf();
            }

            return Task.FromResult(true);
        }

        private void CreateDocument()
        {
            TotalPages = _pdfProcessorService.PageNumber(LocalDocument.LocalPath);
            UpdateProgress();

            var items = new List<PdfPage>();
            // Page numbers are zero-based, so a three-page file gets entries 0, 1 and 2, each
            // unselected and with a new Gid.
            for (var i = 0; i < TotalPages; i++)
            {
                items.Add(new PdfPage
                {
                    PageNumber = i,
                    DocumentGid = LocalDocument.Gid,
                    Selected = false,
                    Gid = Guid.NewGuid()
                });
            }

            Pages = items;
            RaisePagesLoaded();

            // Cancelling the old source first makes the enqueue task and worker loop of any
            // earlier run stop at their next token check, before a new token is handed out.
            _cts.Cancel();
            try
            {
                _cts = new CancellationTokenSource();
                ProcessPages();
            }
            catch (TaskCanceledException)
            {
                // ignored
            }
            catch (OperationCanceledException)
            {
                // ignored
            }
            catch (ObjectDisposedException)
            {
                // ignored
            }


        }

        private void RaisePagesLoaded()
        {
            PagesLoaded?.Invoke(this, Pages);
        }

        /// <summary>
        /// Example: 3 ready of 12 gives Progress 0.25. With 0 total pages, Progress keeps its old
        /// value instead of dividing by zero, but the event is still raised.
        /// </summary>
        private void UpdateProgress()
        {
            if (TotalPages != 0)
            {
                Progress = (double)ReadyPages / TotalPages;
            }

            ProgressChanged?.Invoke(this, EventArgs.Empty);
        }

        private void ProcessPages()
        {
            var token = _cts.Token;

            token.ThrowIfCancellationRequested();
            _pdfPagesQueue.Clear();
            // Reset before the new enqueue task starts, so the new worker does not stop on a flag
            // left true by an earlier run.
            lock (Sync)
            {
                _enqueueCompleted = false;
            }

            // Pages that already have a stored image count as ready at once; for example, 4 stored
            // of 10 starts Progress at 0.4 and leaves 6 pages to queue.
            var availablePages = _pdfPageService.Pages(LocalDocument.Gid).ToList();
            ReadyPages = availablePages.Count;
            UpdateProgress();

            try
            {
                // Enqueuing runs in the background, so the queue may still be empty when the
                // workers start; they poll until ReadyPages reaches TotalPages, the queue is drained
                // after enqueuing ends, or the token is cancelled.
                TaskManager.Run(() =>
                {
                    try
                    {
                        EnqueueMissingPages(token, availablePages);
                    }
                    finally
                    {
                        // In finally, so a failure while reading the PDF still marks enqueuing as
                        // finished. The worker can then stop once the queue is empty instead of
                        // waiting for pages that will never come.
                        MarkEnqueueCompleted(token);
                    }
                }, token);
            }
            catch (ArgumentException e)
            {
                CancelToken();
                InvalidPdf();
                string docType = LocalDocument.IsCreatedByUser ? "user created" : "DravevioDocumentId: " + LocalDocument.DravevioDocumentId;
                DRAVEVIO.DRASALIN.Common.Gateways.ErrorSenderGateway.Send(new DRAVEVIO.DRASALIN.Common.Utilities.ErrorTracing.ErrorTrackData(NetworkManagerGateway.GetVersion(), NetworkManagerGateway.GetApplicationId(), "Exception processing pdf: " + docType + "\n " + e.Message, NetworkManagerGateway.GetCountryCode(), NetworkManagerGateway.GetLanguageCode(), NetworkManagerGateway.GetOsVersion(), NetworkManagerGateway.GetDeviceModel(), NetworkManagerGateway.GetDeviceManufacturer()));
            }

            try
            {
                // Only one action is passed, so one worker loop runs whatever
                // MaxDegreeOfParallelism allows. The async lambda becomes an async void Action, so
                // Parallel.Invoke returns once Task.Run has been started, and the loop carries on
                // in a thread-pool task.
                Parallel.Invoke(new ParallelOptions
                {
                    CancellationToken = token,
                    MaxDegreeOfParallelism = Device.RuntimePlatform == "Android"
                    ? 1
                    : Environment.ProcessorCount - 1

                }, async () => await Task.Run(() => CreateProcessingTask(token)));
            }
            catch (OperationCanceledException)
            {
                // ignored
            }
            catch (ObjectDisposedException)
            {
                // ignored
            }
        }

        private void MarkEnqueueCompleted(CancellationToken token)
        {
            lock (Sync)
            {
                // A cancelled run leaves the flag alone, so an old enqueue task finishing late
                // cannot mark a newer run's queue as complete.
                if (!token.IsCancellationRequested)
                {
                    _enqueueCompleted = true;
                }
            }
        }

        private void EnqueueMissingPages(CancellationToken token, IList<PdfPage> availablePages)
        {
            using (var stream = _fileSystem.GetFile(LocalDocument.LocalPath, Services.FileSystem.FileMode.Open, AccessType.Read))
            {
                var document = new PdfFixedDocument(stream);
                // Each index is checked against the stored pages. A missing page is queued with
                // its parsed page for rendering. A stored page only has its image path copied to
                // the matching entry, or set to null when that file no longer exists.
                for (var i = 0; i < document.Pages.Count; i++)
                {
                    if (token.IsCancellationRequested)
                    {
                        return;
                    }

                    var page = availablePages.FirstOrDefault(p => p.PageNumber == i);
                    if (page == null)
                    {
                        lock (Sync)
                        {
                            _pdfPagesQueue.Enqueue(new PdfPageQueueItem(document.Pages[i], i));
                        }
                    }
                    else
                    {
                        var viewPage = Pages.FirstOrDefault(p => p.PageNumber == i);
                        if (viewPage != null)
                        {
                            viewPage.ImagePath = _fileSystem.FileExists(page.ImagePath) ? page.ImagePath : null;
                        }
                    }
                }
            }
        }

        private async Task CreateProcessingTask(CancellationToken token)
        {
            // Yields while the queue is empty. Stops on cancellation, once every page is counted
            // ready, or once the queue is empty after enqueuing has finished.
            while (!token.IsCancellationRequested && ReadyPages < TotalPages)
            {
                // The flag is read before trying to dequeue. If it was already true and the queue
                // is then empty, every page has been enqueued and none can still arrive. Reading
                // it after the dequeue could miss pages queued in between.
                bool enqueueCompleted;
                lock (Sync)
                {
                    enqueueCompleted = _enqueueCompleted;
                }

                var item = TryDequeueItem();
                if (item != null)
                {
                    // Thumbnails go to a folder named by the document Gid in "N" format (32 hex
                    // digits, no hyphens), with the page number as file name, e.g. "7.png" for
                    // page 7.
                    string savePath = await _pdfProcessorService.RenderImage(item.Page, LocalDocument.Gid.ToString("N"), item.PageNumber + ".png", token);
                    // An empty path or a cancelled token leaves ReadyPages unchanged, so a failed
                    // page is never counted and the loop ends through the empty-queue check
                    // instead.
                    if (!string.IsNullOrEmpty(savePath) && !token.IsCancellationRequested)
                    {
                        var page = Pages.FirstOrDefault(p => p.PageNumber == item.PageNumber);
                        if (page != null)
                        {
                            page.ImagePath = _fileSystem.FileExists(savePath) ? savePath : null;
                        }

                        // Kept under Sync with the queue, so the count and the Progress it
                        // produces change as one step.
                        lock (Sync)
                        {
                            ReadyPages = ReadyPages + 1;
                            UpdateProgress();
                        }


                    }
                }
                else
                {
                    if (enqueueCompleted)
                    {
                        break;
                    }

                    // Gives way to other work before polling again while the enqueue task may
                    // still be adding pages.
                    await Task.Yield();
                }
            }
        }


        /// <summary>
        /// Returns null when the queue is empty; the count check and the dequeue share one lock, so
        /// nothing can empty the queue in between.
        /// </summary>
        private PdfPageQueueItem TryDequeueItem()
        {
            lock (Sync)
            {
                if (_pdfPagesQueue.Count > 0)
                {
                    return _pdfPagesQueue.Dequeue();
                }
            }

            return null;
        }

        public LocalDocumentBO LocalDocument { get; set; }

        public DelegateCommand SelectAllCommand { get; }
        /// <summary>
        /// Every page is changed before UpdateTileNumbers is raised, so listeners refresh once per
        /// command.
        /// </summary>
        public void SelectAllAction()
        {
            foreach (PdfPage page in Pages)
            {
                page.Selected = true;
            }
            RaiseUpdateTileNumbers();
        }

        public DelegateCommand UnselectAllCommand { get; }
        public void UnselectAllAction()
        {
            foreach (PdfPage page in Pages)
            {
                page.Selected = false;
            }
            RaiseUpdateTileNumbers();
        }

        public void RaiseUpdateTileNumbers()
        {
            UpdateTileNumbers?.Invoke(this, EventArgs.Empty);
        }

        public DelegateCommand SaveCommand { get; }

        private async void SaveCommandAction(object obj)
        {
            // Saving needs between 1 and 50 selected pages; for example, 51 selected shows the
            // page-limit alert and nothing else happens.
            if (!Pages.Any(x => x.Selected))
            {
                await DisplayPopupSelectedAtLeastOnePage();
                return;
            }

            if (Pages.Count(x => x.Selected) > 50)
            {
                await DisplayPopupPdfPageLimit();
                return;
            }

            // Rendering is cancelled before leaving. The selected pages go out in their Pages
            // order, which is page number order, together with the document Gid.
            CancelToken();
            await
                _navigator.ShowView(NavigationTypeKey.PdfPageSelectorToPdfArrangeView,
                    new Tuple<IList<PdfPage>, Guid>(Pages.Where(p => p.Selected).ToList(), LocalDocument.Gid));
            GoogleAnalyticsGateway.TrackAction(Actions.EditDocument, "");
        }

        private async Task DisplayPopupSelectedAtLeastOnePage()
        {
            await PopupManager.DisplayAlert("MessageBox_SelectAtLeastOnePage_Title".Localize(),
                "MessageBox_SelectAtLeastOnePage_Description".Localize(),
            "MessageBox_OK".Localize());
        }
        private async Task DisplayPopupPdfPageLimit()
        {
            await PopupManager.DisplayAlert("MessageBox_PdfPageLimit_Title".Localize(),
                "MessageBox_PdfPageLimit_Description".Localize(),
            "MessageBox_OK".Localize());
        }
        private async Task DisplayPopupInvalidPdf()
        {
            await PopupManager.DisplayAlert("MessageBox_InvalidPdf_Title".Localize(),
                 "MessageBox_InvalidPdf_Description".Localize(),
             "MessageBox_OK".Localize());
        }
        /// <summary>
        /// Leaving the view reports false and cancels the current run, so rendering stops at its
        /// next token check.
        /// </summary>
        public override void OnViewDisappearing()
        {
            base.OnViewDisappearing();
            RaiseProcessingStateChanged(false);
            CancelToken();
        }

        public event EventHandler<bool> ProcessingStateChanged;

        public void RaiseProcessingStateChanged(bool isProcessing)
        {
            ProcessingStateChanged?.Invoke(this, isProcessing);
        }

        public IList<PdfPage> Pages
        {
            get => _pages;
            set => Set(ref _pages, value, nameof(Pages));
        }

        public int ReadyPages
        {
            get => _readyPages;
            set => Set(ref _readyPages, value, nameof(ReadyPages));
        }

        public int TotalPages
        {
            get => _totalPages;
            set => Set(ref _totalPages, value, nameof(TotalPages));
        }

        public double Progress
        {
            get => _progress;
            set => Set(ref _progress, value, nameof(Progress));
        }

        public string DocumentName
        {
            get => _documentName;
            set => Set(ref _documentName, value, nameof(DocumentName));
        }

        /// <summary>
        /// ObjectDisposedException is swallowed, and cancelling an already cancelled source does
        /// nothing, so this can be called repeatedly.
        /// </summary>
        public void CancelToken()
        {
            try
            {
                _cts.Cancel();
            }
            catch (ObjectDisposedException)
            {
                // ignored
            }
        }
    }
}

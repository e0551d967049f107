/*
 * Represents one document being downloaded in the documents manager list. It listens to the
 * download manager's status events and to an optional progress reporter. It turns byte counts into
 * a percentage and a formatted size, then raises DownloadProgressChanged so listeners can refresh.
 * Its cancel and resume commands call the download manager by document id, and resume toggles
 * between pausing and resuming. Dispose detaches the progress reporter handler, while
 * UnsubscribeEvents only raises UnsubscribeRequested for its listeners.
 */
using System;
using System.Linq;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Controls.DocumentsManager;
using VelbeVik.Services.Download;
using VelbeVik.Services.Document;
using VelbeVik.Services.Download.AsyncManager;
using VelbeVik.Services.Utilities;

namespace VelbeVik.SubViews.DocumentsManager
{
    public class DocumentsManagerDownloadableFileItem : IDocumentsManagerFileItem, IDisposable
    {
        private readonly IDocumentDownloadManager _documentDownloadManager;

        public DocumentsManagerDownloadableFileItem(DocumentItem item, IDocumentDownloadManager documentDownloadManager)
        {
            Item = item;
            Kind = DocumentsManagerFileItemGroupKind.BeingDownloadedDocuments;
            _documentDownloadManager = documentDownloadManager;
            // Status events arrive for every download the manager handles; the handler keeps only
            // those whose id matches this item.
            _documentDownloadManager.DownloadStatusChanged += DownloadManagerOnDownloadStatusChanged;
            CancelDownloadCommand = new DelegateCommand(CancelDownloadAction);
            // The resume command can execute only while a progress reporter is set.
            ResumeDownloadCommand = new DelegateCommand(ResumeDownloadAction, () => _downloadProgressReporter != null);
        }

        private System.Progress<DownloadBytesProgress> _downloadProgressReporter = null;

        public DocumentItem Item { get; set; }

        public ImageProxy Icon { get; set; }

        public string Text { get; set; }
        public string SubText { get; set; }

        public Int32 PercentsReceived { get; set; }

        public String BytesReceived { get; private set; }

        public event EventHandler DownloadCanceledEvent;
        public event EventHandler<DocumentManagerProgressArgs> DownloadProgressChanged;
        public event EventHandler UnsubscribeRequested;
        public DelegateCommand CancelDownloadCommand { get; }
        public DelegateCommand ResumeDownloadCommand { get; }


        public Progress<DownloadBytesProgress> DownloadProgressReporter
        {
            get => _downloadProgressReporter;
            set
            {
                // The handler moves from the old reporter to the new one, so a replaced or cleared
                // reporter stops feeding this item.
                if (_downloadProgressReporter != null)
                {
                    _downloadProgressReporter.ProgressChanged -= DownloadProgressReporterOnProgressChanged;
                }

                _downloadProgressReporter = value;

                if (_downloadProgressReporter != null)
                {
                    _downloadProgressReporter.ProgressChanged += DownloadProgressReporterOnProgressChanged;
                }
            }
        }

        public void UnsubscribeEvents()
        {
            UnsubscribeRequested?.Invoke(this, EventArgs.Empty);
        }

        private void DownloadProgressReporterOnProgressChanged(object sender, DownloadBytesProgress downloadBytesProgress)
        {
            // A zero total returns early, which avoids dividing by zero below and also drops any
            // status carried in that report.
            if (downloadBytesProgress.TotalBytes == 0)
                return;

            // hack: we are not getting any downloading status from to the DocumentManager
            if (Status == DownloadStatus.WaitingToDownload && BytesReceived != null)
                Status = DownloadStatus.Downloading;

            // A report that carries a status updates Status and raises the event again with the
            // last percentage and bytes, without recomputing progress.
            if (downloadBytesProgress.Status.HasValue)
            {
                Status = downloadBytesProgress.Status.Value;

                DownloadProgressChanged?.Invoke(this, new DocumentManagerProgressArgs(PercentsReceived, BytesReceived));
                return;
            }

            // For example, 2,500,000 of 10,000,000 bytes gives 0.25 × 100 = 25. The cast
            // truncates, so 99.9 becomes 99.
            var newPercentsReceived = (Int32)(((Double)downloadBytesProgress.BytesReceived) / ((Double)downloadBytesProgress.TotalBytes) * 100);

            // Only changes of more than one point are published, which limits event traffic. A
            // move from 24 to 25 is not sent, but a move from 24 to 26 is.
            if (Math.Abs(newPercentsReceived - PercentsReceived) > 1)
            {
                PercentsReceived = newPercentsReceived;
                BytesReceived = SizeUtils.ConvertSize(downloadBytesProgress.BytesReceived);
                DownloadProgressChanged?.Invoke(this, new DocumentManagerProgressArgs(PercentsReceived, BytesReceived));
            }
        }

        public DocumentsManagerFileItemGroupKind Kind { get; }

        public string DravevioDocumentId { get; set; }

        public string DravevioDocumentPartId { get; set; }

        public object Context => this;

        public bool CanUpdate { get; set; }

        public DocumentCategory Category { get; set; }

        public DownloadStatus Status { get; set; }

        #region Download Actions

        /// <summary>
        /// Toggles the download: it resumes one in Paused status, and otherwise pauses it. The
        /// entry is matched on the document and part ids.
        /// </summary>
        private void ResumeDownloadAction()
        {
            if (Item != null)
            {
                // The manager entry is matched on the document and part ids, while the pause and
                // resume calls pass Item.DocumentId.
                var download = _documentDownloadManager.Items.FirstOrDefault(doc => doc.DravevioDocumentId == Item.DravevioDocumentId && doc.DravevioDocumentPartId == Item.DravevioDocumentPartId);
                
                if (download != null && download.Status == DownloadStatus.Paused)
                    _documentDownloadManager.ResumeDownload(Item.DocumentId);
                else
                    _documentDownloadManager.PauseDownload(Item.DocumentId);


                // The entry is looked up again after the call, so Status reflects what the manager
                // now reports.
                download = _documentDownloadManager.Items.FirstOrDefault(doc => doc.DravevioDocumentId == Item.DravevioDocumentId && doc.DravevioDocumentPartId == Item.DravevioDocumentPartId);
                if (download != null)
                {
                    Status = download.Status;
                    DownloadProgressChanged?.Invoke(this, new DocumentManagerProgressArgs(PercentsReceived, BytesReceived));
                }
            }
        }

        private void CancelDownloadAction()
        {
            if (Item != null)
            {
                // The manager is told to cancel first, then DownloadCanceledEvent is raised with
                // null event args.
                _documentDownloadManager.CancelDownload(Item.DocumentId);
                DownloadCanceledEvent?.Invoke(this, null);
            }
        }
        #endregion
        private void DownloadManagerOnDownloadStatusChanged(object o, DocumentDownloadInfo documentDownloadInfo)
        {
            // Status changes reported for other documents are ignored.
            if (documentDownloadInfo.DocumentId == Item.DocumentId)
                Status = documentDownloadInfo.Status;
        }

        public void Dispose()
        {
            // Clearing the field also makes the resume command's can-execute check false.
            if (_downloadProgressReporter != null)
            {
                _downloadProgressReporter.ProgressChanged -= DownloadProgressReporterOnProgressChanged;
                _downloadProgressReporter = null;
            }
        }
    }
}

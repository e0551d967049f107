/*
 * Handles already-downloaded documents that have newer versions, but only when the user's
 * automatic update setting includes documents. GetPortfolioDocuments selects those documents.
 * GetPortfolioDocumentsSize asks the download helper for the size of the ones not already stored
 * offline. TryDownloadPortfolioDocumentsAsync downloads every selected document and reports
 * whether all succeeded.
 */
using DocumentsDownloadStatus = VelbeVik.Services.Document.DocumentDownloadResult;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using VelbeVik.Services.ClientSettings;
using VelbeVik.Services.Document;
using VelbeVik.Services.Download;

namespace VelbeVik.Services.Update.JobsSpecific
{
    public class PortfolioDocumentsSpecificJob : SpecificJobBase
    {
        public static IEnumerable<DocumentItem> GetPortfolioDocuments()
        {
            using (var uow = _unitOfWorkFactory.Create())
            {
                // Any setting other than ContentAndDocuments yields an empty sequence, so
                // documents are skipped entirely.
                bool update = _userProfileSettings.GetAutomaticUpdateType() ==
                              AutomaticUpdateType.ContentAndDocuments;
                var docRepo = new DocumentItemRepository(uow);
                if (update)
                {
                    return docRepo.GetDownloadedDocumentItems().Where(doc => doc.IsUpdated);
                }

                return Enumerable.Empty<DocumentItem>();
            }
        }

        public static Task<int> GetPortfolioDocumentsSize(
            IEnumerable<DocumentItem> documents,
            CancellationToken currentCancellationToken)
        {
            // Documents already stored offline are excluded. Duplicate URLs are counted once, so
            // two documents sharing a URL add its size only once.
            var documentUrls = documents
                .Where(dc => !_documentService.IsDocumentDownloadedOffline(dc))
                .Select(dc => _urlGenerator.GetDocumentDownloadUrl(dc))
                .Distinct();

            return _downloadUpdateHelper.GetDocumentsDownloadContentSizeAsync(documentUrls, currentCancellationToken);
        }

        
        public static async Task<bool> TryDownloadPortfolioDocumentsAsync(
            CancellationToken currentCancellationToken,
            IProgress<DownloadBytesProgress> progressReporter)
        {
            bool allDocumentsDownloaded = true;
            var portfolioDocuments = GetPortfolioDocuments();

            // Every document is attempted even after a failure. The result is false if any status
            // is not DocumentDownloadedSuccessfully, and true when there are no documents.
            foreach (var portfolioDocument in portfolioDocuments)
            {
                var documentDownloaded = await _documentService.StartDownloadDocumentOfflineAsync(
                    portfolioDocument,
                    progressReporter,
                    currentCancellationToken);
                if (documentDownloaded != DocumentsDownloadStatus.DocumentDownloadedSuccessfully)
                {
                    allDocumentsDownloaded = false;
                }
            }

            return allDocumentsDownloaded;
        }
    }
}

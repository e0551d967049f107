/*
 * A download manager fixed to DocumentItem items, int ids and DocumentDownloadInfo results. It
 * adds a StartDownload overload that takes no Uri.
 */
namespace VelbeVik.Services.Download.AsyncManager
{
    using VelbeVik.Services.Document;
    using System;

    public interface IDocumentDownloadManager : IDownloadManager<DocumentItem, int, DocumentDownloadInfo>
    {
        void StartDownload(DocumentItem item, IProgress<DownloadBytesProgress> progress = null);
    }
}

using VelbeVik.Services.Document;

namespace VelbeVik.Services.Download.AsyncManager
{
    /// <summary>
    /// Waitable downloader for documents, as IDocumentDownloadManager is the plain one.
    /// </summary>
    public interface IWaitableDocumentDownloadManager : IWaitableDownloadManager<DocumentItem, int, DocumentDownloadInfo>, IDocumentDownloadManager
    {
        void StartDownload(DocumentItem item, System.IProgress<DownloadBytesProgress> progress = null);
    }
}

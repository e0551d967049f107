/*
 * Holds a snapshot of one file's download progress: its URL, bytes received so far, an optional
 * total size that defaults to 0, and an optional status. All values are set once in the
 * constructor and cannot be changed from outside.
 */
using VelbeVik.Services.Download.AsyncManager;

namespace VelbeVik.Services.Download
{
    public class DownloadBytesProgress
    {
        public DownloadBytesProgress(string fileUrl, int bytesReceived, long totalBytes = 0, DownloadStatus? status = null)
        {
            FileUrl = fileUrl;
            BytesReceived = bytesReceived;
            TotalBytes = totalBytes;
            Status = status;
        }

        public int BytesReceived { get; private set; }

        public long TotalBytes { get; private set; }

        public string FileUrl { get; private set; }

        public DownloadStatus? Status { get; private set; }
    }
}

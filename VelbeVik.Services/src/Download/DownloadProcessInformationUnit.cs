/*
 * Combines the progress of several files into one overall fraction. It keeps the latest byte count
 * for each file, keyed by URL, sums those counts, and divides the sum by the total size given at
 * construction.
 */
using System.Collections.Generic;
using System.Linq;

namespace VelbeVik.Services.Download
{
    public class DownloadProcessInformationUnit
    {
        private readonly object _lockObject = new object();
        public long TotalUpdateSize { get; }
        public long TotalBytesDownloaded { get; private set; }

        private readonly Dictionary<string, int> _fileBytesDownloaded;

        public DownloadProcessInformationUnit(long totalUpdateSize)
        {
            TotalUpdateSize = totalUpdateSize;
            TotalBytesDownloaded = 0;

            _fileBytesDownloaded = new Dictionary<string, int>();
        }

        /// <summary>
        /// Each report replaces the file's previous count instead of adding to it, so repeated
        /// reports for the same URL are not double-counted.
        /// </summary>
        private void Recalculate(DownloadBytesProgress progress)
        {
            if (!_fileBytesDownloaded.ContainsKey(progress.FileUrl))
            {
                _fileBytesDownloaded.Add(progress.FileUrl, 0);
            }

            _fileBytesDownloaded[progress.FileUrl] = progress.BytesReceived;

            TotalBytesDownloaded = _fileBytesDownloaded.Sum(m => m.Value);
        }

        public double GetDownloadProgress(DownloadBytesProgress progress)
        {
            lock (_lockObject)
            {
                Recalculate(progress);
            }

            // A total size of zero or less returns 0 instead of dividing. Otherwise, for example,
            // 250 of 1000 bytes gives 0.25.
            if (TotalUpdateSize <= 0) return 0;

            return TotalBytesDownloaded / (double)TotalUpdateSize;
        }
    }
}

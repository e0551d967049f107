/*
 * Records a download's total and downloaded byte counts plus the time the record was made.
 */
using System;

namespace VelbeVik.Services.Document
{
    public class DownloadUnit
    {
        public DownloadUnit(long totalDownloadSizeInBytes, long downloadedBytes)
        {
            TotalDownloadSizeInBytes = totalDownloadSizeInBytes;
            DownloadedBytes = downloadedBytes;
            // The stamp is local time from DateTime.Now, not UTC.
            CreationDate = DateTime.Now;
        }

        /// <summary>
        /// Takes int sizes, which widen to long, and an explicit timestamp in place of the current
        /// time.
        /// </summary>
        public DownloadUnit(int totalDownloadSizeInBytes, int downloadedBytes, DateTime creationDate)
        {
            TotalDownloadSizeInBytes = totalDownloadSizeInBytes;
            DownloadedBytes = downloadedBytes;
            CreationDate = creationDate;
        }

        public long TotalDownloadSizeInBytes { get; set; }

        public long DownloadedBytes { get; set; }

        public DateTime CreationDate { get; set; }
    }
}

/*
 * Snapshot of a download's speed, total size, remaining time and bytes so far, with the progress
 * derived once at construction.
 */
using System;

namespace VelbeVik.Services.Document
{
    public class DownloadInformation
    {
        public double SpeedInBytes { get; set; }

        public long TotalSizeInBytes { get; set; }

        public TimeSpan TimeRemaining { get; set; }

        public double Progress { get; set; }

        public long BytesDownloaded { get; set; }

        public DownloadInformation(double speedInBytes, long bytesDownloaded, long totalDownloadSizeInBytes, TimeSpan timeRemaining)
        {
            SpeedInBytes = speedInBytes;
            TotalSizeInBytes = totalDownloadSizeInBytes;
            TimeRemaining = timeRemaining;
            BytesDownloaded = bytesDownloaded;
            // Progress is a fraction: 250 of 1000 bytes gives 0.25. A total of zero gives NaN or
            // infinity, and later changes to the properties do not recompute it.
            Progress = BytesDownloaded / (double)TotalSizeInBytes;
        }
    }
}

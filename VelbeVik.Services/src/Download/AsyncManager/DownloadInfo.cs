using System;

namespace VelbeVik.Services.Download.AsyncManager
{
    /// <summary>
    /// Shared download state copied between the file-level and document-level views. Progress is
    /// the same reporter instance, not a copy.
    /// </summary>
    public abstract class DownloadInfo
    {
        protected DownloadInfo()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DownloadInfo"/> class.
        /// </summary>
        /// <param name="info">The download information.</param>
        protected DownloadInfo(DownloadInfo info)
        {
            // A null source is rejected so that derived copies never start half-initialized.
            if (info == null)
            {
                throw new ArgumentNullException(nameof(info));
            }
            DownloadId = info.DownloadId;
            Status = info.Status;
            FilePath = info.FilePath;
            Progress = info.Progress;
            Percent = info.Percent;
        }

        /// <summary>
        /// Gets or sets the download identifier.
        /// </summary>
        /// <value>
        /// The download identifier.
        /// </value>
        public Guid DownloadId { get; set; }

        /// <summary>
        /// Gets or sets the file status.
        /// </summary>
        /// <value>
        /// The file status.
        /// </value>
        public DownloadStatus Status { get; set; }

        /// <summary>
        /// Gets or sets the file path.
        /// </summary>
        /// <value>
        /// The file path.
        /// </value>
        public string FilePath { get; set; }

        /// <summary>
        /// Gets or sets the progress.
        /// </summary>
        /// <value>
        /// The progress.
        /// </value>
        public IProgress<DownloadBytesProgress> Progress { get; set; }

        /// <summary>
        /// Gets or sets the percent.
        /// </summary>
        /// <value>
        /// The percent.
        /// </value>
        public int Percent { get; set; }
    }
}

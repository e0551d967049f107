using System;

namespace VelbeVik.Services.Download.AsyncManager
{
    /// <summary>
    /// Download information class.
    /// </summary>
    /// <seealso cref="VelbeVik.Services.Download.AsyncManager.DownloadInfo" />
    public class FileDownloadInfo : DownloadInfo
    {
        /// <summary>
        /// Gets or sets the uri.
        /// </summary>
        /// <value>
        /// The uri.
        /// </value>
        public Uri Uri { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="FileDownloadInfo"/> class.
        /// </summary>
        public FileDownloadInfo() { }
    }
}

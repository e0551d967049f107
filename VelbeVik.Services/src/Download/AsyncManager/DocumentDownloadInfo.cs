namespace VelbeVik.Services.Download.AsyncManager
{
    /// <summary>
    /// Represents info about Document for document download manager.
    /// </summary>
    /// <seealso cref="VelbeVik.Services.Download.AsyncManager.DownloadInfo" />
    public class DocumentDownloadInfo : DownloadInfo
    {
        /// <summary>
        /// Parameterless constructor; the copying constructor below requires a non-null info.
        /// </summary>
        public DocumentDownloadInfo()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DocumentDownloadInfo"/> class.
        /// </summary>
        /// <param name="info">The info.</param>
        public DocumentDownloadInfo(DownloadInfo info)
            : base(info)
        {
        }

        /// <summary>
        /// Gets or sets the document id.
        /// </summary>
        /// <value>
        /// The document id.
        /// </value>
        public int DocumentId { get; set; }

        /// <summary>
        /// Gets or sets the dravevio document identifier.
        /// </summary>
        /// <value>
        /// The dravevio document identifier.
        /// </value>
        public string DravevioDocumentId { get; set; }

        /// <summary>
        /// Gets or sets the dravevio document part identifier.
        /// </summary>
        /// <value>
        /// The dravevio document part identifier.
        /// </value>
        public string DravevioDocumentPartId { get; set; }
    }
}

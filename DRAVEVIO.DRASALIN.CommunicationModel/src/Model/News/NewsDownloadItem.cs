/*
 * One news item to download, with its sub-version, id, ETag and an optional compressed size.
 */
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Model.News
{
    [ExcludeFromCodeCoverage]
    public class NewsDownloadItem
    {
        public int SubVersionId { get; set; }

        public string NewsId { get; set; }

        public string ETag { get; set; }

        public int? CompressedNewsSize { get; set; }
    }
}

/*
 * Download plan for news: items to fetch, ids to remove, a total size as int and an optional data
 * version id.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Model.News
{
    [ExcludeFromCodeCoverage]
    public class NewsDownloadInfo
    {
        public List<NewsDownloadItem> NewsToDownload { get; set; }

        public List<string> NewsToRemove { get; set; }

        public int DownloadSize { get; set; }

        public int? DataVersionId { get; set; }
    }
}

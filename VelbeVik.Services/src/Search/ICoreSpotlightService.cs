/*
 * Indexing entry points for DocumentItemForIndexing and ContentItem sequences; both return void,
 * so callers cannot await completion.
 */
using VelbeVik.Services.ContentItem;
using VelbeVik.Services.Document;
using System.Collections.Generic;

namespace VelbeVik.Services.Search
{
    public interface ICoreSpotlightService
    {
        void IndexDocuments(IEnumerable<DocumentItemForIndexing> documents);

        void IndexContent(IEnumerable<ContentItem.ContentItem> content);
    }
}

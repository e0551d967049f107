/*
 * Holds the document language chosen as an extra search filter.
 */
using VelbeVik.Services.Document;

namespace VelbeVik.SubViews.FullTextSearch
{
    public class AdvancedFilters
    {
        public DocumentLanguage Language { get; set; }
    }
}

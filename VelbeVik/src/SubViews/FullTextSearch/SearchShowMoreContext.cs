/*
 * Plain data holder for a search phrase, result group, engine, document language and name, with no
 * behaviour.
 */
using VelbeVik.Services.Document;
using VelbeVik.Services.Search;

namespace VelbeVik.SubViews.FullTextSearch
{
    public class SearchShowMoreContext
    {
        public string Phrase { get; set; }
        public FullTextSearchResultGroup Group { get; set; }
        public ISearchEngine SearchEngine { get; set; }
        public DocumentLanguage DocumentLanguage { get; set; }
        public string Name { get; set; }
    }
}

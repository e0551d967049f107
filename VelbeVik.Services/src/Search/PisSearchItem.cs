/*
 * Search result item that adds a PisId and an EAN code.
 */
namespace VelbeVik.Services.Search
{
    public class PisSearchItem : FullTextSearchResultItem
    {
        public string PisId { get; set; }

        public string EAN { get; set; }
    }
}

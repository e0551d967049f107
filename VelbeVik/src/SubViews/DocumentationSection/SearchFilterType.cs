/*
 * Six filter dimensions for document search. Category is 0 and therefore the default.
 */
namespace VelbeVik.SubViews.DocumentationSection
{
    public enum SearchFilterType
    {
        Category,
        Kind,
        Format,
        Language,
        DocumentAvailability,
        DownloadStatus
    }
}

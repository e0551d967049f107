namespace VelbeVik.SubViews.DocumentationSection
{
    /// <summary>
    /// Key of one node of the documentation category tree: a content key (or a portfolio folder
    /// Gid in "N" format) and how its documents are searched.
    /// </summary>
    public class CategoryListContentKey
    {
        public CategoryListContentKey(string contentKey, bool searchRecursive = false, bool isPortfolioContentKey = false)
        {
            ContentKey = contentKey;
            SearchRecursive = searchRecursive;
            IsPortfolioContentKey = isPortfolioContentKey;
        }

        public string ContentKey { get; }

        public bool SearchRecursive { get; }

        public bool IsPortfolioContentKey { get; }

        public override string ToString() => ContentKey;
    }
}

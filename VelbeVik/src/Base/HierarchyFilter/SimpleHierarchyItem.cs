namespace VelbeVik.Base.HierarchyFilter
{
    /// <summary>
    /// A hierarchy filter item that is only an id and a title.
    /// </summary>
    public class SimpleHierarchyItem : IHierarchyItem
    {
        public SimpleHierarchyItem(string id)
        {
            Id = id;
        }

        public string Id { get; }

        public string Title { get; set; }
    }
}

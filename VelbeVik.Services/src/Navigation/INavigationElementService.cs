namespace VelbeVik.Services.Navigation
{
    /// <summary>
    /// Builds navigation elements from content keys or navigation types.
    /// </summary>
    public interface INavigationElementService 
    {
        // fill sub items for given navigation element
        void FillSubItems(NavigationElement navigationElement);

        // get navigation element for given key
        NavigationElement GetForContentKey(string contentKey, bool includeChildren = true, bool includeRootPath = false);

        /// <summary>
        /// Lookups by content key or by navigation type key.
        /// </summary>
        NavigationElement Get(string contentKey);

        NavigationElement Get(NavigationTypeKey navigationTypeKey);
    }
}

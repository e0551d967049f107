/*
 * Repository of NavigationItem records that also returns the parents or the children of the item
 * with a given key.
 */
using VelbeVik.Services.Base.Repository;
using System.Collections.Generic;

namespace VelbeVik.Services.Navigation
{
    public interface INavigationItemRepository : IRepository<NavigationItem>
    {
        IEnumerable<NavigationItem> GetParentNavigationItems(string key);

        IEnumerable<NavigationItem> GetChildNavigationItems(string key);
    }
}

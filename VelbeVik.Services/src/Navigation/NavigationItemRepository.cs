/*
 * Queries the Navigation link table in both directions, passing the key as a query parameter.
 */
using System.Collections.Generic;
using VelbeVik.Services.Base.Repository;
using VelbeVik.Services.Base.UnitOfWork;
using SQLite;

namespace VelbeVik.Services.Navigation
{
	public class NavigationItemRepository : Repository<NavigationItem>, INavigationItemRepository
    {
        public NavigationItemRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        /// <summary>
        /// Rows where the key is the child, that is, the links to its parents.
        /// </summary>
        public IEnumerable<NavigationItem> GetParentNavigationItems(string key)
        {
			return AsyncConnection.GetConnection().Query<NavigationItem>("SELECT * FROM Navigation WHERE ContentKey =?", key);
		}

        /// <summary>
        /// Rows where the key is the parent, that is, the links to its children.
        /// </summary>
        public IEnumerable<NavigationItem> GetChildNavigationItems(string key)
        {
			return AsyncConnection.GetConnection().Query<NavigationItem>("SELECT * FROM Navigation WHERE ParentKey =?", key);
        }
    }
}

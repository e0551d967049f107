/*
 * Searches lifecycle products by phrase, returning either a flat list of LifecycleItem or a list
 * of LifecycleItemGroup. Each form has an overload that also filters by LifecycleStatus.
 */
using System.Collections.Generic;

namespace VelbeVik.Services.Lifecycle
{
    public interface ILifecycleProductsSearchService
    {
        IReadOnlyList<LifecycleItem> FindProducts(string searchPhrase, LifecycleStatus status);

        IReadOnlyList<LifecycleItem> FindProducts(string searchPhrase);

        IReadOnlyList<LifecycleItemGroup> FindGroupedProducts(string searchPhrase, LifecycleStatus status);

        IReadOnlyList<LifecycleItemGroup> FindGroupedProducts(string searchPhrase);
    }
}

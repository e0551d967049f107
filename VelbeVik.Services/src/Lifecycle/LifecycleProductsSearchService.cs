/*
 * Searches and groups lifecycle items by a free-text phrase and, optionally, by status. Every
 * query starts from GetAll on a cached service wrapper built in the constructor, so one instance
 * loads items once and reuses them for all later searches. The phrase filter matches nine text
 * fields without regard to case. The status filter looks only at an item's first current range.
 * Grouped searches use the phrase only to pick product lines, then return every item of those
 * lines.
 */
using System.Collections.Generic;
using System.Linq;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;

namespace VelbeVik.Services.Lifecycle
{
    public class LifecycleProductsSearchService : ILifecycleProductsSearchService
    {
        private readonly ILifecycleProductsService _lifecycleService;

        /// <summary>
        /// The resolved service is wrapped here, so the cache lives as long as this instance and is
        /// not shared with other instances.
        /// </summary>
        public LifecycleProductsSearchService()
        {
            var lifecycleProductsService = Resolver.Resolve<ILifecycleProductsService>();
            _lifecycleService = new LifecycleProductsServiceWithCache(lifecycleProductsService);
        }

        public IReadOnlyList<LifecycleItem> FindProducts(string searchPhrase, LifecycleStatus status)
        {
            var lifecycleItems = GetFilteredProducts(searchPhrase);
            return FilterProductsByStatus(lifecycleItems, status);
        }

        public IReadOnlyList<LifecycleItem> FilterProductsByStatus(IEnumerable<LifecycleItem> resultsToFilter, LifecycleStatus status)
        {
            return resultsToFilter.Where(item =>
                {
                    // Only the earliest of the item's current ranges decides the match; an item
                    // with no current ranges never matches any status.
                    var displayedRange = item.Ranges.FirstOrDefault();
                    if (displayedRange == null)
                    {
                        return false;
                    }

                    return displayedRange.Status == status;
                })
                .ToList();
        }

        public IReadOnlyList<LifecycleItem> FindProducts(string searchPhrase)
        {
            return GetFilteredProducts(searchPhrase)
                .ToList();
        }

        /// <summary>
        /// Example: the phrase matches one item of line P. The result is a single group named P
        /// holding every item of P whose first range has the given status, even items that don't
        /// match the phrase. A line with no such items produces no group.
        /// </summary>
        public IReadOnlyList<LifecycleItemGroup> FindGroupedProducts(string searchPhrase, LifecycleStatus status)
        {
            var productLines = GetFilteredProducts(searchPhrase)
                .Select(item => item.ProductLine)
                .Distinct()
                .ToList();

            if (!productLines.Any())
            {
                return new List<LifecycleItemGroup>();
            }

            var lifecycleItems = _lifecycleService.GetAll();
            lifecycleItems = FilterProductsByStatus(lifecycleItems, status);

            return lifecycleItems.Where(item => productLines.Contains(item.ProductLine))
                .GroupBy(item => item.ProductLine, (productLine, items) => new LifecycleItemGroup(items)
                {
                    Name = productLine
                })
                .ToList();
        }

        /// <summary>
        /// Same as the status overload, without the status filter.
        /// </summary>
        public IReadOnlyList<LifecycleItemGroup> FindGroupedProducts(string searchPhrase)
        {
            var productLines = GetFilteredProducts(searchPhrase)
                .Select(item => item.ProductLine)
                .Distinct()
                .ToList();

            if (!productLines.Any())
            {
                return new List<LifecycleItemGroup>();
            }

            return _lifecycleService.GetAll().Where(item => productLines.Contains(item.ProductLine))
                .GroupBy(item => item.ProductLine, (productLine, items) => new LifecycleItemGroup(items)
                {
                    Name = productLine
                })
                .ToList();
        }

        private IEnumerable<LifecycleItem> GetFilteredProducts(string searchPhrase)
        {
            var lifecycleItems = _lifecycleService.GetAll()
                .ToList();

            // A null or empty phrase returns every item unfiltered; a whitespace-only phrase still
            // filters and matches only fields that contain that whitespace.
            if (string.IsNullOrEmpty(searchPhrase))
            {
                return lifecycleItems;
            }

            return lifecycleItems.Where(item => FilterByProperty(item.Family, searchPhrase)
                                                || FilterByProperty(item.ProductLine, searchPhrase)
                                                || FilterByProperty(item.UnitOrDetails, searchPhrase)
                                                || FilterByProperty(item.Comments, searchPhrase)
                                                || FilterByProperty(item.MainType, searchPhrase)
                                                || FilterByProperty(item.ProductRange, searchPhrase) 
                                                || FilterByProperty(item.Standard, searchPhrase)
                                                || FilterByProperty(item.NewProduct, searchPhrase)
                                                || FilterByProperty(item.ServiceSolutions, searchPhrase)
            );
        }

        private static bool FilterByProperty(string property, string searchPhrase)
        {
            // Null, empty or whitespace fields never match; both sides are lowercased with the
            // current culture before the substring test.
            return !string.IsNullOrWhiteSpace(property) && property.ToLower().Contains(searchPhrase.ToLower());
        }
    }
}

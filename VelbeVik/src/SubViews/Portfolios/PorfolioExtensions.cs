/*
 * Sorts context menu items of portfolio containers, portfolio content and local documents by date
 * or name for a PortfolioSortOrders value, and tells whether an item can hold sub folders. Each
 * OrderBy overload sorts by its own date field and returns a lazy LINQ query. For any order value
 * outside its four cases, it returns the source as given.
 */
using System.Collections.Generic;
using System.Linq;
using DRAVEVIO.DRASALIN.CommunicationModel.Enum;
using DRAVEVIO.DRASALIN.CommunicationModel.Interfaces;
using DRAVEVIO.DRASALIN.CommunicationModel.Model.Portfolio;
using VelbeVik.Base.ContextMenu;
using VelbeVik.Services.Document;
using VelbeVik.Services.Portfolio;

namespace VelbeVik.SubViews.Portfolios
{
    public static class PorfolioExtensions
    {
        /// <summary>
        /// Containers sort by ModifyDate. Inside, source.OrderBy with a lambda argument resolves to
        /// Enumerable.OrderBy, not back to these overloads.
        /// </summary>
        public static IEnumerable<ContextMenuViewItem<PortfolioContainer>> OrderBy(this IEnumerable<ContextMenuViewItem<PortfolioContainer>> source, PortfolioSortOrders order)
        {
            switch (order)
            {
                case PortfolioSortOrders.DateAsc:
                    return source.OrderBy(x => x.Item.ModifyDate);
                case PortfolioSortOrders.DateDesc:
                    return source.OrderByDescending(x => x.Item.ModifyDate);
                case PortfolioSortOrders.NameAsc:
                    // Name sorts use the default string comparer, which compares by the current
                    // culture.
                    return source.OrderBy(x => x.Item.Name);
                case PortfolioSortOrders.NameDesc:
                    return source.OrderByDescending(x => x.Item.Name);
            }

            // An order value outside the four cases returns the source unchanged and unsorted.
            return source;
        }

        /// <summary>
        /// Content sorts by CreateDate, so date order follows when an item was created, not when it
        /// was changed.
        /// </summary>
        public static IEnumerable<ContextMenuViewItem<PortfolioContentBO>> OrderBy(this IEnumerable<ContextMenuViewItem<PortfolioContentBO>> source, PortfolioSortOrders order)
        {
            switch (order)
            {
                case PortfolioSortOrders.DateAsc:
                    return source.OrderBy(x => x.Item.CreateDate);
                case PortfolioSortOrders.DateDesc:
                    return source.OrderByDescending(x => x.Item.CreateDate);
                case PortfolioSortOrders.NameAsc:
                    return source.OrderBy(x => x.Item.Name);
                case PortfolioSortOrders.NameDesc:
                    return source.OrderByDescending(x => x.Item.Name);
            }

            return source;
        }

        /// <summary>
        /// Local documents sort by ChangedDate.
        /// </summary>
        public static IEnumerable<ContextMenuViewItem<LocalDocumentBO>> OrderBy(this IEnumerable<ContextMenuViewItem<LocalDocumentBO>> source, PortfolioSortOrders order)
        {
            switch (order)
            {
                case PortfolioSortOrders.DateAsc:
                    return source.OrderBy(x => x.Item.ChangedDate);
                case PortfolioSortOrders.DateDesc:
                    return source.OrderByDescending(x => x.Item.ChangedDate);
                case PortfolioSortOrders.NameAsc:
                    return source.OrderBy(x => x.Item.Name);
                case PortfolioSortOrders.NameDesc:
                    return source.OrderByDescending(x => x.Item.Name);
            }

            return source;
        }


        /// <summary>
        /// True only for a PortfolioContainer of type Portfolio, Presentation, User or Role; any
        /// other item, including null, gives false.
        /// </summary>
        public static bool CanContainSubFolder(this IMySelectionFilterItem portfolioContainer)
        {
            if (portfolioContainer is PortfolioContainer container )
            {
                return container.Type == PortfolioContainerType.Portfolio ||
                    container.Type == PortfolioContainerType.Presentation ||
                    container.Type == PortfolioContainerType.User ||
                    container.Type == PortfolioContainerType.Role;
            }

            return false;
        }

    }
}

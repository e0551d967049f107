/*
 * Product visit statistics: a synchronous read of recently viewed ContentItems that takes a count
 * and a showInternals flag, and an awaitable visit increment keyed by content key.
 */
using VelbeVik.Services.ContentItem;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VelbeVik.Services.Product
{
    public interface IProductStatisticsService
    {
        IEnumerable<ContentItem.ContentItem> GetRecentlyViewedProducts(int count, bool showInternals);

        Task IncrementVisitCount(string contentKey);
    }
}

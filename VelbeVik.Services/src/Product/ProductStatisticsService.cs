/*
 * Resolves a unit-of-work factory once and opens a separate unit of work and repository for each
 * call. IncrementVisitCount fetches or creates the statistics row for a key, adds one visit,
 * stamps the time and saves the row. GetRecentlyViewedProducts passes its arguments through to the
 * repository query.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.ContentItem;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;

namespace VelbeVik.Services.Product
{
    public class ProductStatisticsService : IProductStatisticsService
    {
        private readonly IUnitOfWorkFactory _unitOfWorkFactory;

        public ProductStatisticsService() 
        {
            _unitOfWorkFactory = Resolver.Resolve<IUnitOfWorkFactory>();
        }

        public async Task IncrementVisitCount(string contentKey)
        {
            using (var uow = _unitOfWorkFactory.Create())
            {
                var repo = new ProductStatisticsIsolatedRepository(uow);

                var productStatistics = await repo.GetByProductKeyOrCreate(contentKey);
                productStatistics.VisitCount++;
                // The time is stored in UTC. The recently-viewed query sorts on this value with
                // datetime().
                productStatistics.LastVisit = DateTime.UtcNow;

                await repo.Update(productStatistics);
            }
        }

        public IEnumerable<ContentItem.ContentItem> GetRecentlyViewedProducts(int count, bool showInternals)
        {
            using (var uow = _unitOfWorkFactory.Create())
            {
                var repo = new ProductStatisticsIsolatedRepository(uow);
                // Query returns an already-built list, so the result stays usable after the unit
                // of work is disposed at the end of the using block.
                return repo.GetRecentlyViewedProducts(count, showInternals);
            }
        }
    }
}

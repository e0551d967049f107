/*
 * ProductStatisticsDTO mirrors the ProductStatistics row. The isolated repository reads that table
 * with raw SQL by content key and creates a row on demand. It also joins the table with content
 * items to list recently viewed products.
 */
using System;
using VelbeVik.Services.Base.Repository;
using VelbeVik.Services.Utilities.DataAccess;
using VelbeVik.Services.Utilities;
using System.Threading.Tasks;
using System.Linq;
using System.Collections.Generic;
using VelbeVik.Services.ContentItem;
using VelbeVik.Services.Base.UnitOfWork;

namespace VelbeVik.Services.Product
{
    public class ProductStatisticsDTO
    {
        public int Id { get; set; }
        public string ContentKey { get; set; }

        public int VisitCount { get; set; }

        public DateTime? LastVisit { get; set; }
    }

    public class ProductStatisticsIsolatedRepository : IsolatedRepository<ProductStatistics, ProductStatisticsDTO>
    {
        public ProductStatisticsIsolatedRepository(IUnitOfWork unitOfWork) : base(unitOfWork) { }

        private ProductStatistics GetByProductKeyInternal(string contentKey)
        {
            // The content key is bound through the "?" parameter. With LIMIT 1, SingleOrDefault
            // sees at most one row and yields null when nothing matches.
            var query = $"SELECT * FROM {TableInfoRetriever.GetTableName(typeof(ProductStatistics))} WHERE ContentKey = ? LIMIT 1";
            return AsyncConnection.GetConnection().Query<ProductStatistics>(query, contentKey).SingleOrDefault();
        }	

        public ProductStatisticsDTO GetByProductKey(string contentKey)
        {
            return GetByProductKeyInternal(contentKey).Map<ProductStatisticsDTO>();
        }

        public async Task<ProductStatisticsDTO> GetByProductKeyOrCreate(string contentKey)
        {
            var existingRecord = GetByProductKeyInternal(contentKey);
            if (existingRecord != null)
            {
                return existingRecord.Map<ProductStatisticsDTO>();
            }

            var newModel = new ProductStatisticsDTO() { ContentKey = contentKey };

            // The row is read back after the insert so that the returned DTO reflects the stored
            // record, including the Id the database assigned.
            await Insert(newModel);

            return GetByProductKey(contentKey);
        }

        public IReadOnlyList<ContentItem.ContentItem> GetRecentlyViewedProducts(int? count, bool showInternals)
        {
            // The query has no WHERE clause, so every condition appended below with AND becomes
            // part of the inner join's ON condition. For an inner join this filters the rows in
            // the same way.
            var query = $"SELECT CI.* FROM {TableInfoRetriever.GetTableName(typeof(ProductStatistics))} PS" +
                        $" JOIN {TableInfoRetriever.GetTableName(typeof(ContentItem.ContentItem))} CI ON ContentKey = Key";

            if (!showInternals)
            {
                // Rows where IsInternal is NULL count as not internal and are kept.
                query += $" AND (IsInternal != 1 OR IsInternal IS NULL) ";
            }

            // Only products visited at least once have a LastVisit. The newest visit comes first,
            // and rows with the same time are ordered by the higher VisitCount.
            query += $" AND LastVisit IS NOT NULL" +
                     $" ORDER BY datetime(LastVisit) DESC, VisitCount DESC";   

            if (count.HasValue)
            {
                // When count is null, no LIMIT is added and every matching item is returned.
                query += $" LIMIT {count}";
            }

            return AsyncConnection.GetConnection().Query<ContentItem.ContentItem>(query);
        }
    }
}

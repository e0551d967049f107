/*
 * Replaces the destination's product statistics with those source statistics whose content key
 * matches a product item in the destination.
 */
namespace VelbeVik.Services.Update
{
    using System.Linq;
    using DRAVEVIO.DRASALIN.CommunicationModel.Enum;
    using ContentItem;
    using Product;
    using Utilities.DataAccess;

    public class ProductStatisticsImporter : IImportable
    {
        public void Import(SQLite.SQLiteConnection sourceDbConnection, SQLite.SQLiteConnection destinationDbConnection, bool logonStatus)
        {
            var allStatistics = sourceDbConnection.Table<ProductStatistics>().ToList();

            // An empty source returns before the delete, leaving the destination statistics
            // untouched instead of cleared.
            if (allStatistics.Count == 0)
            {
                return;
            }

            var destinationProducts = destinationDbConnection.Table<ContentItem>().Where(e => e.Type == ContentType.Product).ToList();

            var eligiblePortfolios = new System.Collections.Generic.HashSet<string>(destinationProducts.Select(e => e.Key));

            // Keeps only keys that are both destination product keys and statistic content keys.
            // For example, products {A, B} with statistics for {B, C} leave {B}.
            eligiblePortfolios.IntersectWith(allStatistics.Select(e => e.ContentKey));

            var statisticsToInsert =
                eligiblePortfolios.Join(allStatistics, destinationKey => destinationKey, statistic => statistic.ContentKey, (s, statistics) => statistics).ToList();

            // The whole table is cleared before the insert, so destination statistics for keys
            // outside the intersection are dropped.
            destinationDbConnection.Execute("DELETE FROM " + TableInfoRetriever.GetTableName(typeof(ProductStatistics)));
            destinationDbConnection.InsertAll(statisticsToInsert);
            destinationDbConnection.Commit();
        }
    }
}

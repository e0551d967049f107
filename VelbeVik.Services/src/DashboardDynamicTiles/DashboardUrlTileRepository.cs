/*
 * Repository that reads every dashboard URL tile row with a fixed list of columns.
 */
using VelbeVik.Services.Base.Repository;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.Utilities.DataAccess;
using VelbeVik.SubViews.DashboardDynamicTiles;
using SQLite;
using System.Collections.Generic;

namespace VelbeVik.Services.DashboardDynamicTiles
{
    public class DashboardUrlTileRepository : Repository<DashboardUrlTile>
    {
        public DashboardUrlTileRepository(IUnitOfWork uow)
            : base(uow)
        {
        }

        public IEnumerable<DashboardUrlTile> GetDashboardUrlTiles()
        {
            // The table name comes from TableInfoRetriever for DashboardUrlTile, so the query
            // follows the entity's table mapping. Columns not listed here are left at their
            // defaults.
            string query =  "SELECT Url, Id, Label, SvgFile, BusinessStreamId, LanguageCode, LanguageName FROM " + TableInfoRetriever.GetTableName(typeof(DashboardUrlTile));
            return AsyncConnection.GetConnection().Query<DashboardUrlTile>(query);
        }
    }
}

/*
 * Looks up stored SVG markup by its Cid through a parameterized query on the icon table, with the
 * table and column names taken from the model.
 */
using VelbeVik.Services.Base.Repository;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.Utilities.DataAccess;
using System.Linq;

namespace VelbeVik.Services.SvgIcons
{
    public class SvgIconRepository : Repository<SvgIcon>
    {
        public SvgIconRepository(IUnitOfWork uow) : base(uow)
        {
        }

        public string GetSvgFile(string cid)
        {
            var sql = $"SELECT {nameof(SvgIcon.SvgFile)} FROM " +
                $" {TableInfoRetriever.GetTableName(typeof(SvgIcon))} WHERE {nameof(SvgIcon.Cid)} = ?";

            // Only the first matching row is used; when no row matches, the result is null rather
            // than an exception.
            return AsyncConnection.GetConnection().Query<SvgIcon>(sql, cid).FirstOrDefault()?.SvgFile;
        }
    }
}

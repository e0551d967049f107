/*
 * Builds a parameterized SELECT over the Webinar table from whichever filter fields are set, and
 * runs it.
 */
using System.Collections.Generic;
using VelbeVik.Services.Base.Repository;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.Utilities.DataAccess;

namespace VelbeVik.Services.Webinars
{
    public class WebinarRepository:Repository<Webinar>
    {
        public WebinarRepository(IUnitOfWork uow): base(uow)
        {
        }

        public IEnumerable<Webinar> GetAll(WebinarFilterDto filterDto)
        {
            // WHERE 1=1 lets each filter be appended as " AND ..." whether or not an earlier one
            // was. Values bind to the ? placeholders in the order they are added to args.
            var query = "SELECT * FROM " + TableInfoRetriever.GetTableName(typeof(Webinar))+ " WHERE 1=1";
            var args = new List<object>();
            // A null filterDto throws here. Empty or null fields add no condition, so an empty
            // filter returns every row.
            if (!string.IsNullOrEmpty(filterDto.Segment))
            {
                query += " AND Segment=?";
                args.Add(filterDto.Segment);
            }
            if (!string.IsNullOrEmpty(filterDto.Date))
            {
                query += " AND Date=?";
                args.Add(filterDto.Date);
            }
            if (!string.IsNullOrEmpty(filterDto.Language))
            {
                query += " AND Language=?";
                args.Add(filterDto.Language);
            }

            return AsyncConnection.GetConnection().Query<Webinar>(query, args.ToArray());

        }
    }
}

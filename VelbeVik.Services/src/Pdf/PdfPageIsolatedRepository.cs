/*
 * Stores and reads PDF page rows, mapping between the PdfPage table entity and the PdfPageNO
 * object used elsewhere. Inserts assign a new Gid when none is set. Pages can be looked up by
 * document GID, by page GID or by row id.
 */
using System;
using System.Collections.Generic;
using VelbeVik.Services.Base.Repository;
using VelbeVik.Services.Base.UnitOfWork;
using DRAVEVIO.DRASALIN.Common.Helper;
using VelbeVik.Services.Utilities.DataAccess;
using System.Linq.Expressions;

namespace VelbeVik.Services.Pdf
{
    public class PdfPageIsolatedRepository : IsolatedRepository<PdfPage, PdfPageNO>
    {
        public PdfPageIsolatedRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }
        
        public override int Insert(PdfPageNO page)
        {
            // The generated Gid is written to the caller's object, so the caller can see it after
            // the insert.
            if (page.Gid == Guid.Empty)
                page.Gid = Guid.NewGuid();

            return InsertInternal(page.Map<PdfPage>());
        }

        public IReadOnlyList<PdfPageNO> GetPages(Guid guid)
        {
            // The GUID is written without dashes (format N), so stored DocumentGid values must use
            // the same form to match.
            string sql = "SELECT * FROM " + TableInfoRetriever.GetTableName(typeof(PdfPage)) +
                              " WHERE DocumentGid = '" + guid.ToString("N") + "'";

            return Connection.Query<PdfPage>(sql).Map<IReadOnlyList<PdfPageNO>>();
        }

        public PdfPageNO GetByGuid(Guid guid)
        {
            // sqlite-net's Get throws when no row matches instead of returning null.
            return Connection.Get<PdfPage>(p => p.Gid == guid).Map<PdfPageNO>();
        }
        
        public PdfPageNO GetById(int id)
        {
            return Connection.Get<PdfPage>(p => p.Id == id).Map<PdfPageNO>();
        }
    }
}

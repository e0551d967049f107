/*
 * Reads and writes LocalDocuments rows through the isolated repository base, converting between
 * LocalDocument rows and LocalDocumentBO objects with Map. Lookups run directly on the connection.
 * Delete and SetIsPersistent enter a write transaction on the unit of work, execute parameterized
 * SQL, and then commit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelbeVik.Services.Base.Repository;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Utilities.DataAccess;

namespace VelbeVik.Services.Document
{
    public class LocalDocumentIsolatedRepository : IsolatedRepository<LocalDocument, LocalDocumentBO>
    {
        public LocalDocumentIsolatedRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        public override async Task Insert(LocalDocumentBO item)
        {
            // An empty Gid is replaced before mapping, so the caller's object also ends up holding
            // the assigned Gid.
            if (item.Gid == Guid.Empty)
            {
                item.Gid = Guid.NewGuid();
            }
            await InsertInternal(item.Map<LocalDocument>());
        }

        public int GetMaxLocalIndex(bool isCreatedByUser)
        {
            // Loads every row in the chosen user-created group and takes the maximum LocalIndex in
            // memory. A group with no rows yields 0.
            var query = string.Format("SELECT * FROM {0} WHERE {1} = {2}", TableInfoRetriever.GetTableName(typeof(LocalDocument)), nameof(LocalDocument.IsCreatedByUser),
                isCreatedByUser ? 1 : 0);

            var modelList = AsyncConnection.GetConnection().Query<LocalDocument>(query);
            if (modelList.Count > 0)
            {
                return modelList.Select(doc => doc.LocalIndex).Max();
            }

            return 0;
        }

        public LocalDocumentBO GetByGuid(Guid guid)
        {
            // Rows are matched on the "N" text form, 32 hex digits without hyphens, so a Gid
            // stored in any other text form does not match.
            var strGid = guid.ToString("N");
            var model = AsyncConnection.GetConnection().Find<LocalDocument>(p => p.Gid == strGid);
            return model.Map<LocalDocumentBO>();
        }

        public LocalDocumentBO GetByDravevioDocumentId(string dravevioDocumentId, string dravevioDocumentPartId)
        {
            var model = AsyncConnection.GetConnection().Find<LocalDocument>(p => p.DravevioDocumentId == dravevioDocumentId && p.DravevioDocumentPartId == dravevioDocumentPartId);
            return model.Map<LocalDocumentBO>();
        }

        public async Task Delete(string documentId, string partId)
        {
            await UnitOfWork.EnterWriteTransaction();

            string query = "DELETE FROM " + TableInfoRetriever.GetTableName(typeof(LocalDocument)) + " WHERE DravevioDocumentId = ?";
            // A null document id is bound as an empty string. Without a part id, the delete
            // removes every part of that document.
            var args = new List<object> { documentId ?? string.Empty };
            if (!string.IsNullOrEmpty(partId))
            {
                query += " AND DravevioDocumentPartId = ?";
                args.Add(partId);
            }

            await AsyncConnection.ExecuteAsync(query, args.ToArray());
            UnitOfWork.Commit();
        }

        public async Task SetIsPersistent(string documentId, string partId)
        {
            // Sets IsPersistent to 1 using the same filter as Delete: a single part when partId is
            // given, and every part of the document otherwise.
            var query = string.Format("UPDATE {0} SET {1} = '{2}' WHERE {3} = ?", TableInfoRetriever.GetTableName(typeof(LocalDocument)),
                nameof(LocalDocument.IsPersistent), 1, nameof(LocalDocument.DravevioDocumentId));
            var args = new List<object> { documentId ?? string.Empty };

            if (!string.IsNullOrEmpty(partId))
            {
                query += " AND DravevioDocumentPartId = ?";
                args.Add(partId);
            }

            await UnitOfWork.EnterWriteTransaction();
            await AsyncConnection.ExecuteAsync(query, args.ToArray());
            UnitOfWork.Commit();
        }
    }
}

/*
 * Marks document rows as updated or clears that mark. UpdateIsUpdatedStatus sets IsUpdated to 1 on
 * every part of each given DravevioDocumentId, and SetIsUpdateStatusToFalse clears it for one id
 * and part. Both run their statement inside a write transaction of the unit of work and commit
 * afterwards.
 */
namespace VelbeVik.Services.Document
{
    using DataAccess = VelbeVik.Services.Utilities.DataAccess;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using VelbeVik.Services.Base.Fts;
    using VelbeVik.Services.Base.Repository;
    using VelbeVik.Services.Utilities.DataAccess;

    /// <summary>
    /// Represents the built-in repository for the document items.
    /// </summary>
    public partial class DocumentItemRepository : Repository<DocumentItem>, IDocumentItemRepository
    {
        /// <inheritdoc/>
        public async Task UpdateIsUpdatedStatus(IEnumerable<string> dravevioDocumentIds)
        {
            // The ids are inlined as a quoted list with single quotes doubled, e.g. A1 and B'2
            // give IN ('A1','B''2').
            var query = "UPDATE " + DataAccess.TableInfoRetriever.GetTableName(typeof(DocumentItem)) + " SET IsUpdated = 1 " +
                                        "WHERE " + nameof(DocumentItem.DravevioDocumentId) + " IN ('" + string.Join("','", dravevioDocumentIds.Select(id => id?.Replace("'", "''"))) + "')";
            await this.UnitOfWork.EnterWriteTransaction();
            await this.AsyncConnection.ExecuteAsync(query);
            this.UnitOfWork.Commit();
        }

        /// <inheritdoc/>
        public async Task SetIsUpdateStatusToFalse(string dravevioDocumentId, string dravevioDocumentPartId)
        {
            // Both keys are bound as parameters in the order id, then part, matching the
            // ExecuteAsync arguments.
            var query = "UPDATE " + DataAccess.TableInfoRetriever.GetTableName(typeof(DocumentItem)) + " SET IsUpdated = 0 " +
                                        "WHERE " + nameof(DocumentItem.DravevioDocumentId) + " = ?"
                                        + " AND " + nameof(DocumentItem.DravevioDocumentPartId) + " = ?";
            await this.UnitOfWork.EnterWriteTransaction();
            await this.AsyncConnection.ExecuteAsync(query, dravevioDocumentId, dravevioDocumentPartId);
            this.UnitOfWork.Commit();
        }
    }
}

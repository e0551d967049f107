/*
 * Writes and reads the IsFlagged marker on document rows. UpdateFlagStatus sets or clears the
 * marker on the one row that matches all three keys, inside a write transaction of the shared unit
 * of work. GetAllFlaggedDocuments returns the rows whose marker is set, narrowed by availability
 * through DocAvailabilityTypeQuery.
 */
namespace VelbeVik.Services.Document
{
    using DataAccess = VelbeVik.Services.Utilities.DataAccess;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using VelbeVik.Services.Base.Fts;
    using VelbeVik.Services.Base.Repository;
    using VelbeVik.Services.Navigation;
    using VelbeVik.Services.Utilities.DataAccess;

    /// <summary>
    /// Represents the built-in repository for the document items.
    /// </summary>
    public partial class DocumentItemRepository : Repository<DocumentItem>, IDocumentItemRepository
    {
        /// <inheritdoc/>
        public async Task UpdateFlagStatus(int documentId, string dravevioDocumentId, string dravevioDocumentPartId, bool isFlagged)
        {
            // The same pattern as UpdateFavoriteStatus: the value is quoted as '1' or '0' and the
            // bound arguments must stay in the order DravevioDocumentId, DravevioDocumentPartId, DocumentId.
            var query = string.Format("UPDATE {0} SET {1} = '{2}' WHERE {3} = ? AND {4} = ? AND {5} = ?", DataAccess.TableInfoRetriever.GetTableName(typeof(DocumentItem)), nameof(DocumentItem.IsFlagged), isFlagged ? 1 : 0, nameof(DocumentItem.DravevioDocumentId), nameof(DocumentItem.DravevioDocumentPartId), nameof(DocumentItem.DocumentId));
            // The write transaction is entered before the statement runs and committed after it;
            // if ExecuteAsync throws, Commit is not reached.
            await this.UnitOfWork.EnterWriteTransaction();
            await this.AsyncConnection.ExecuteAsync(query, dravevioDocumentId, dravevioDocumentPartId, documentId);
            this.UnitOfWork.Commit();
        }

        /// <inheritdoc/>
        public IEnumerable<DocumentItem> GetAllFlaggedDocuments(DocumentAvailabilityType availabilityType)
        {
            var query = "SELECT * FROM " + DataAccess.TableInfoRetriever.GetTableName(typeof(DocumentItem)) +
                        " WHERE IsFlagged = 1";
            // The base query already contains WHERE, so the availability condition is joined with
            // AND, e.g. Internal gives "... IsFlagged = 1  AND IsInternal = 1".
            query += DocAvailabilityTypeQuery(query, availabilityType);
            return this.AsyncConnection.GetConnection().Query<DocumentItem>(query);
        }
    }
}

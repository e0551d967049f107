/*
 * Holds the shared pieces of the document repository together with its basic reads and writes. The
 * constructor passes the unit of work to the base Repository, and the UnitOfWork and
 * AsyncConnection members carry every query and write. DocAvailabilityTypeQuery is the helper the
 * read methods use to narrow rows by IsInternal. The remaining methods read all documents,
 * favorites, indexing rows or a single document, and set the favorite marker inside a write
 * transaction.
 */
namespace VelbeVik.Services.Document
{
    using DataAccess = VelbeVik.Services.Utilities.DataAccess;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using DRAVEVIO.DRASALIN.CommunicationModel.Enum;
    using VelbeVik.Services.Base.Fts;
    using VelbeVik.Services.Base.Repository;
    using VelbeVik.Services.Base.UnitOfWork;
    using VelbeVik.Services.ClientSettings;
    using VelbeVik.Services.Navigation;
    using VelbeVik.Services.Portfolio;
    using VelbeVik.Services.Utilities.DataAccess;

    /// <summary>
    /// Represents the built-in repository for the document items.
    /// </summary>
    public partial class DocumentItemRepository : Repository<DocumentItem>, IDocumentItemRepository
    {
        /// <summary>
        /// Each value carries its own single quotes, so it can be placed into SQL text as a string
        /// literal.
        /// </summary>
        private const string KeyDocumentsString = "'KeyDocuments'";
        private const string FavoritesString = "'Favorites'";
        private const string ExclusiveDocumentsString = "'ExclusiveDocuments'";
        private const string LorviRioString = "'LorviRio'";

        /// <summary>
        /// Initializes a new instance of the <see cref="DocumentItemRepository"/> class.
        /// </summary>
        /// <param name="uow">The unit of work that this object will use.</param>
        public DocumentItemRepository(IUnitOfWork uow)
            : base(uow)
        {
        }

        /// <inheritdoc/>
        public IEnumerable<DocumentItem> GetAll(DocumentAvailabilityType availabilityType)
        {
            // The trailing space lets the availability clause follow the table name; with no WHERE
            // in the text, it starts a WHERE of its own.
            var query = "SELECT * FROM " + DataAccess.TableInfoRetriever.GetTableName(typeof(DocumentItem)) + " ";
            query += DocAvailabilityTypeQuery(query, availabilityType);
            return this.AsyncConnection.GetConnection().Query<DocumentItem>(query);
        }

        /// <inheritdoc/>
        public IEnumerable<DocumentItem> GetAll(string contentItemKey, DocumentAvailabilityType availabilityType)
        {
            // DocumentId is matched against the ContentKey values of the navigation rows whose
            // parent is the given key. DocAvailabilityTypeQuery finds "Where" regardless of case,
            // so availability is joined with AND.
            var query = "SELECT * FROM " + DataAccess.TableInfoRetriever.GetTableName(typeof(DocumentItem)) +
                        " Where DocumentId IN (SELECT ContentKey FROM " + DataAccess.TableInfoRetriever.GetTableName(typeof(NavigationItem)) +
                        " WHERE ParentKey = ?)";
            query += DocAvailabilityTypeQuery(query, availabilityType);
            return this.AsyncConnection.GetConnection().Query<DocumentItem>(query, contentItemKey);
        }

        /// <inheritdoc/>
        public IEnumerable<DocumentItem> GetAllByFormatAndCategory(DocumentAvailabilityType availabilityType, string documentFileFormat = null, DocumentCategory documentCategory = DocumentCategory.MoreRest)
        {
            var query = "SELECT * FROM " + DataAccess.TableInfoRetriever.GetTableName(typeof(DocumentItem));

            // The filters are collected separately so the category filter can tell whether a WHERE
            // was already written.
            var documentFilters = string.Empty;
            var parameters = new List<object>();

            if (!string.IsNullOrEmpty(documentFileFormat))
            {
                documentFilters += " WHERE LOWER(FileExtension) = ?";
                parameters.Add(documentFileFormat.ToLower());
            }

            // MoreRest, which is also the default, means no category filter. For example, format
            // "PDF" with another category gives " WHERE LOWER(FileExtension) = ? AND
            // LOWER(DocumentKind) = '<name>'" with "pdf" bound, and availability then adds AND.
            if (documentCategory != DocumentCategory.MoreRest)
            {
                documentFilters += !string.IsNullOrEmpty(documentFilters) ? " AND " : " WHERE ";
                documentFilters += "LOWER(DocumentKind) = '" + DocumentCategoryNameFixer.ConvertDocumentCategory(documentCategory).ToLower() + "'";
            }

            query += documentFilters;
            query += DocAvailabilityTypeQuery(query, availabilityType);
            return this.AsyncConnection.GetConnection().Query<DocumentItem>(query, parameters.ToArray());
        }

        /// <inheritdoc/>
        public async Task UpdateFavoriteStatus(string documentId, string dravevioDocumentId, string dravevioDocumentPartId, bool isFavorite)
        {
            // The flag is formatted as '1' or '0' in quotes; the three keys are bound in the order
            // DravevioDocumentId, DravevioDocumentPartId, DocumentId, which the ExecuteAsync arguments must
            // follow.
            var query = string.Format("UPDATE {0} SET {1} = '{2}' WHERE {3} = ? AND {4} = ? AND {5} = ?", DataAccess.TableInfoRetriever.GetTableName(typeof(DocumentItem)), nameof(DocumentItem.Favorite), isFavorite ? 1 : 0, nameof(DocumentItem.DravevioDocumentId), nameof(DocumentItem.DravevioDocumentPartId), nameof(DocumentItem.DocumentId));
            // The write transaction is entered before the update and committed after it; if
            // ExecuteAsync throws, Commit is not reached. Here documentId arrives as text and is
            // bound like the other two keys.
            await this.UnitOfWork.EnterWriteTransaction();
            await this.AsyncConnection.ExecuteAsync(query, dravevioDocumentId, dravevioDocumentPartId, documentId);
            this.UnitOfWork.Commit();
        }

        /// <inheritdoc/>
        public IEnumerable<DocumentItem> GetAllFavoriteDocuments(DocumentAvailabilityType availabilityType)
        {
            // The WHERE already present makes the availability condition start with AND.
            var query = "SELECT * FROM " + DataAccess.TableInfoRetriever.GetTableName(typeof(DocumentItem)) +
                        " WHERE Favorite = 1";
            query += DocAvailabilityTypeQuery(query, availabilityType);
            return this.AsyncConnection.GetConnection().Query<DocumentItem>(query);
        }

        /// <inheritdoc/>
        public IEnumerable<DocumentItemForIndexing> GetAllForIndexing()
        {
            // IdForSpotlight joins the two ids with a slash, e.g. "1234" and "A" give "1234/A".
            // Content concatenates Summary straight after DravevioDocumentId with no space between
            // them.
            var query = "SELECT DocumentId AS Id, DravevioDocumentId || '/' || DravevioDocumentPartId AS IdForSpotlight, Title AS Title, Title || ' ' || DravevioDocumentId || Summary AS Content FROM Documents";
            // Columns are aliased to Id, IdForSpotlight, Title and Content so they map onto
            // DocumentItemForIndexing by name; no availability or business stream condition is
            // applied.
            return this.AsyncConnection.GetConnection().Query<DocumentItemForIndexing>(query);
        }

        /// <inheritdoc/>
        public DocumentItem Get(string dravevioDocumentId, string dravevioDocumentPartId)
        {
            // With an empty part id only DravevioDocumentId is matched and the first row found is
            // returned, so any part may come back; null means no match.
            var query = "SELECT * FROM " + DataAccess.TableInfoRetriever.GetTableName(typeof(DocumentItem)) + " WHERE DravevioDocumentId = ?";
            var parameters = new List<object> { dravevioDocumentId };

            if (!string.IsNullOrEmpty(dravevioDocumentPartId))
            {
                query += " AND DravevioDocumentPartId = ?";
                parameters.Add(dravevioDocumentPartId);
            }

            return this.AsyncConnection.GetConnection().Query<DocumentItem>(query, parameters.ToArray()).FirstOrDefault();
        }

        /// <summary>
        /// Gets document query.
        /// </summary>
        /// <param name="query">The original query.</param>
        /// <param name="availabilityType">Document availability type.</param>
        /// <returns>The document query.</returns>
        private static string DocAvailabilityTypeQuery(string query, DocumentAvailabilityType availabilityType)
        {
            // All returns an empty string and leaves the query unchanged.
            if (availabilityType == DocumentAvailabilityType.All)
            {
                return string.Empty;
            }

            // Any WHERE anywhere in the text, in any letter case and even inside a subquery or
            // CTE, makes the clause start with AND.
            var queryWithWhereKeyWord = query.ToUpper().Contains("WHERE") ? " AND" : " WHERE";
            // Internal gives 1 and External gives 0; e.g. External on a query with no WHERE
            // returns "  WHERE IsInternal = 0", with two leading spaces from the format.
            return string.Format(" {0} {1} = {2}", queryWithWhereKeyWord, nameof(DocumentItem.IsInternal), availabilityType == DocumentAvailabilityType.Internal ? 1 : 0);
        }
    }
}

/*
 * Reads document rows by content key, language, file format, category, id list and flag state,
 * building each SQL statement as text. Most methods start from the document table, often filtered
 * through the content-documents map, and then append DocAvailabilityTypeQuery, which picks WHERE
 * or AND by looking for a WHERE already in the text, so clauses added after it begin with AND.
 * Caller values are mostly bound as ? parameters, and the parameter list must follow the order of
 * the placeholders in the text. Some methods also append the business stream condition and group
 * by DocumentId.
 */
namespace VelbeVik.Services.Document
{
    using DataAccess = VelbeVik.Services.Utilities.DataAccess;
    using System.Collections.Generic;
    using System.Linq;
    using DRAVEVIO.DRASALIN.CommunicationModel.Enum;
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
        /// <inheritdoc/>
        public IEnumerable<DocumentItem> GetAllRecursive(string contentKey, DocumentAvailabilityType availabilityType, string languageCode)
        {
            // ContentCTE starts with the navigation rows whose ParentKey or ContentKey equals the
            // key and keeps adding children of collected keys, so it holds the key and all its
            // descendants; the outer SELECT takes the documents mapped to any of them.
            var query = "WITH ContentCTE AS (SELECT DISTINCT ContentKey FROM " + DataAccess.TableInfoRetriever.GetTableName(typeof(NavigationItem)) + " " +
                        "WHERE ParentKey = ? OR ContentKey = ? " +
                        "UNION " +
                        "SELECT nav.ContentKey FROM " + DataAccess.TableInfoRetriever.GetTableName(typeof(NavigationItem)) + " nav " +
                        "INNER JOIN ContentCTE ccte ON nav.ParentKey = ccte.ContentKey) " +
                        "SELECT * FROM " + DataAccess.TableInfoRetriever.GetTableName(typeof(DocumentItem)) + " " +
                        "WHERE DocumentId IN (SELECT DocumentId From " + DataAccess.TableInfoRetriever.GetTableName(typeof(ContentDocumentsMap)) + " " +
                        "WHERE ContentKey IN (SELECT * FROM ContentCTE))";
            // The key is bound twice because the CTE text holds two placeholders before any later
            // ones.
            var parameters = new List<object> { contentKey, contentKey };

            // The CTE already contains WHERE, so the availability condition is appended with AND,
            // as are the clauses below.
            query += DocAvailabilityTypeQuery(query, availabilityType);

            if (!string.IsNullOrEmpty(languageCode))
            {
                query += " AND Language=?";
                // Only rows whose Language equals the lowercased code match.
                parameters.Add(languageCode.ToLowerInvariant());
            }

            query += " AND " + this.GetBusinessStreamQuery();
            // Grouping by DocumentId leaves one row per document when the same document is mapped
            // to several collected keys.
            query += " GROUP BY DocumentId";
            return this.AsyncConnection.GetConnection().Query<DocumentItem>(query, parameters.ToArray());
        }

        /// <inheritdoc/>
        public IEnumerable<DocumentItem> GetAllForContentKey(string contentKey, DocumentAvailabilityType availabilityType, string languageCode)
        {
            var query = "SELECT * FROM " + DataAccess.TableInfoRetriever.GetTableName(typeof(DocumentItem)) + " " +
                        "WHERE DocumentId IN (SELECT DocumentId From " + DataAccess.TableInfoRetriever.GetTableName(typeof(ContentDocumentsMap)) +
                        " WHERE ContentKey = ?)";
            // Only direct mappings of the key are read, not its descendants; parameters follow the
            // order key, then language.
            var parameters = new List<object> { contentKey };
            query += DocAvailabilityTypeQuery(query, availabilityType);

            if (!string.IsNullOrEmpty(languageCode))
            {
                query += " AND Language=?";
                parameters.Add(languageCode.ToLowerInvariant());
            }

            query += " AND " + this.GetBusinessStreamQuery();
            query += " GROUP BY DocumentId";
            return this.AsyncConnection.GetConnection().Query<DocumentItem>(query, parameters.ToArray());
        }

        /// <inheritdoc/>
        public IEnumerable<DocumentItem> GetSummary(string contentKey, DocumentAvailabilityType availabilityType, string language)
        {
            // The join is written as a WHERE on DocumentId, so the availability condition is
            // appended with AND.
            var query = "SELECT d.* FROM " +
                                    DataAccess.TableInfoRetriever.GetTableName(typeof(ContentDocumentsMap)) + " cdm, " + DataAccess.TableInfoRetriever.GetTableName(typeof(DocumentItem)) +
                                    " d WHERE cdm.DocumentId = d.DocumentId AND cdm.ContentKey = ? AND d.Language=?";
            query += DocAvailabilityTypeQuery(query, availabilityType);
            // The query has no ORDER BY, so which six rows come back is up to the database; the
            // language is bound as given, without lowercasing.
            query += " LIMIT 6";
            return this.AsyncConnection.GetConnection().Query<DocumentItem>(query, contentKey, language);
        }

        /// <inheritdoc/>
        public IEnumerable<DocumentItem> GetDocuments(string contentKey, DocumentAvailabilityType availabilityType, string language, int? count = null)
        {
            var query = "SELECT d.* FROM " +
                        DataAccess.TableInfoRetriever.GetTableName(typeof(ContentDocumentsMap)) + " cdm, " + DataAccess.TableInfoRetriever.GetTableName(typeof(DocumentItem)) +
                        " d WHERE cdm.DocumentId = d.DocumentId " +
                        " AND cdm.ContentKey  = ? AND d.Language = ?";
            query += DocAvailabilityTypeQuery(query, availabilityType);

            // A null count reads every matching row; a count of 10 appends " LIMIT 10".
            if (count != null)
            {
                query += string.Format(" LIMIT {0}", count.Value);
            }

            return this.AsyncConnection.GetConnection().Query<DocumentItem>(query, contentKey, language);
        }

        public IEnumerable<DocumentItem> GetDocumentsFileFormats(DocumentAvailabilityType availabilityType, DocumentCategory? categoryKind = null)
        {
            // Only FileExtension is selected, with DISTINCT, so each returned item stands for one
            // extension and has no other column read into it.
            var query = "SELECT DISTINCT " + DataAccess.TableInfoRetriever.GetTableName(typeof(DocumentItem)) + "." + nameof(DocumentItem.FileExtension) + " FROM " + DataAccess.TableInfoRetriever.GetTableName(typeof(DocumentItem));
            if (categoryKind != null)
            {
                // The category is turned into a name by DocumentCategoryNameFixer, lowercased and
                // inlined, then compared with the lowercased DocumentKind.
                query += " WHERE LOWER(" + nameof(DocumentItem.DocumentKind) + ")='" +
                                        DocumentCategoryNameFixer.ConvertDocumentCategory(categoryKind.GetValueOrDefault()).ToLower() + "'";
                query += DocAvailabilityTypeQuery(query, availabilityType);
            }
            else if (availabilityType != DocumentAvailabilityType.All)
            {
                // Without a category there is no WHERE yet, so a non-All availability adds one of
                // its own.
                query += DocAvailabilityTypeQuery(query, availabilityType);
            }

            return this.AsyncConnection.GetConnection().Query<DocumentItem>(query);
        }

        public IEnumerable<DocumentItem> GetCategoryByFileFormats(string fileFormat, DocumentAvailabilityType availabilityType)
        {
            // Works the other way round from GetDocumentsFileFormats: it reads the distinct
            // DocumentKind values, filtered by the lowercased file extension when one is given.
            var query = "SELECT DISTINCT " + DataAccess.TableInfoRetriever.GetTableName(typeof(DocumentItem)) + "." + nameof(DocumentItem.DocumentKind) + " FROM " + DataAccess.TableInfoRetriever.GetTableName(typeof(DocumentItem));
            var parameters = new List<object>();
            if (!string.IsNullOrEmpty(fileFormat))
            {
                query += " WHERE LOWER(" + nameof(DocumentItem.FileExtension) + ")=?";
                parameters.Add(fileFormat.ToLower());
                query += DocAvailabilityTypeQuery(query, availabilityType);
            }
            else if (availabilityType != DocumentAvailabilityType.All)
            {
                query += DocAvailabilityTypeQuery(query, availabilityType);
            }

            return this.AsyncConnection.GetConnection().Query<DocumentItem>(query, parameters.ToArray());
        }

        /// <inheritdoc/>
        public IEnumerable<DocumentItem> GetDocumentsForProduct(string contentKey, string category, DocumentAvailabilityType availabilityType, string language, int? count = null)
        {
            // The category is compared with DocumentKind as given, with no lowercasing; parameters
            // follow the order key, category, language.
            var query = "SELECT d.* FROM " +
                        DataAccess.TableInfoRetriever.GetTableName(typeof(ContentDocumentsMap)) + " cdm, " + DataAccess.TableInfoRetriever.GetTableName(typeof(DocumentItem)) +
                        " d WHERE cdm.DocumentId = d.DocumentId " +
                        "AND cdm.ContentKey = ? AND d.DocumentKind = ? AND d.Language = ?";
            query += DocAvailabilityTypeQuery(query, availabilityType);

            if (count != null)
            {
                query += string.Format(" LIMIT {0}", count.Value);
            }

            return this.AsyncConnection.GetConnection().Query<DocumentItem>(query, contentKey, category, language);
        }

        /// <inheritdoc/>
        public IReadOnlyList<DocumentItem> GetDownloadedDocumentItems()
        {
            // Rows are matched on both DravevioDocumentId and DravevioDocumentPartId; local documents
            // created by the user are excluded.
            var query = "SELECT " + DataAccess.TableInfoRetriever.GetTableName(typeof(DocumentItem)) + ".*" +
                        "FROM " + DataAccess.TableInfoRetriever.GetTableName(typeof(LocalDocument)) + " JOIN " + DataAccess.TableInfoRetriever.GetTableName(typeof(DocumentItem)) +
                        " ON " + DataAccess.TableInfoRetriever.GetTableName(typeof(DocumentItem)) + "." + nameof(DocumentItem.DravevioDocumentId) + " = " +
                            DataAccess.TableInfoRetriever.GetTableName(typeof(LocalDocument)) + "." + nameof(DocumentItem.DravevioDocumentId) +
                        " WHERE " + DataAccess.TableInfoRetriever.GetTableName(typeof(LocalDocument)) + "." + nameof(LocalDocument.IsCreatedByUser) + " " + " = 0 AND " +
                        DataAccess.TableInfoRetriever.GetTableName(typeof(DocumentItem)) + "." + nameof(DocumentItem.DravevioDocumentPartId) + " = " +
                        DataAccess.TableInfoRetriever.GetTableName(typeof(LocalDocument)) + "." + nameof(DocumentItem.DravevioDocumentPartId);
            // ToList reads all rows at once so the result can be returned as a read-only list.
            return this.AsyncConnection.GetConnection().Query<DocumentItem>(query).ToList();
        }

        /// <inheritdoc/>
        public IEnumerable<DocumentItem> GetByDocumentIds(IEnumerable<int> documentIds)
        {
            // The ids are joined into a quoted list, e.g. 3 and 7 give IN ('3','7'); no
            // availability or business stream condition is added.
            var query = "SELECT * FROM " + DataAccess.TableInfoRetriever.GetTableName(typeof(DocumentItem)) +
                        " WHERE DocumentId IN ('" + string.Join("','", documentIds) + "')";
            return this.AsyncConnection.GetConnection().Query<DocumentItem>(query);
        }

        /// <inheritdoc/>
        public int GetCountOfFlaggedDocuments(DocumentAvailabilityType availabilityType)
        {
            var query = "SELECT count(*) FROM " + DataAccess.TableInfoRetriever.GetTableName(typeof(DocumentItem)) +
                        " WHERE " + nameof(DocumentItem.IsFlagged) + " = 1";
            // The count query already contains WHERE, so availability is joined with AND;
            // ExecuteScalar returns the single count value.
            query += DocAvailabilityTypeQuery(query, availabilityType);
            return this.AsyncConnection.GetConnection().ExecuteScalar<int>(query);
        }
    }
}

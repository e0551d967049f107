/*
 * Runs full-text searches over documents through the FtsQuery and FtsQueryFromOtherQuery
 * connection helpers. Each call passes the search text, the availability type, the business stream
 * condition from GetBusinessStreamQuery and an ORDER BY clause on the title. The scoped variants
 * first build a parenthesized SELECT that limits the search to documents mapped to one content
 * key, to that key and all its navigation descendants, or to one DravevioDocumentId and part. The
 * title and pinyin searches then keep one row per DravevioDocumentId in memory, while the scoped
 * searches return the helper's result as it comes.
 */
namespace VelbeVik.Services.Document
{
    using DataAccess = VelbeVik.Services.Utilities.DataAccess;
    using System.Collections.Generic;
    using System.Linq;
    using VelbeVik.Services.Base.Fts;
    using VelbeVik.Services.Base.Repository;
    using VelbeVik.Services.Base.UnitOfWork;
    using VelbeVik.Services.Navigation;
    using VelbeVik.Services.Utilities.DataAccess;

    public partial class DocumentItemRepository : Repository<DocumentItem>, IDocumentItemRepository
    {
        /// <inheritdoc/>
        public IEnumerable<DocumentItem> FindDocumentsFullText(string textToSearch, DocumentAvailabilityType availabilityType)
        {
            // The ordering clause names the title column through the alias et and is handed to the
            // helper as text.
            var documentItemQueryResults = AsyncConnection.GetConnection().FtsQuery<DocumentFts, DocumentItem, int>(
                    textToSearch,
                    availabilityType,
                    this.GetBusinessStreamQuery(),
                    " ORDER BY et." + nameof(DocumentItem.Title));

            // Untitled hits are dropped, then one row is kept per DravevioDocumentId: the one with the
            // latest ChangedDate. Groups keep the title order of their first member.
            var docItemList = documentItemQueryResults.Where(e => !string.IsNullOrEmpty(e.Title))
                                                                       .OrderBy(e => e.Title)
                                                                       .GroupBy(d => d.DravevioDocumentId)
                                                                       .Select(g => g.OrderByDescending(group => group.ChangedDate).Take(1)).ToList();
            // Each group yields a one-element sequence, so this loop flattens them into one list;
            // for example two "D1" hits changed at t1 < t2 plus one "D2" hit give two items: the
            // "D1" row changed at t2 and the "D2" row.
            var filteredList = new List<DocumentItem>();
            foreach (var list in docItemList)
            {
                filteredList.AddRange(list);
            }

            return filteredList;
        }

        /// <inheritdoc/>
        public IEnumerable<DocumentItem> FindDocumentsFullTextAndAllRecursive(string textToSearch, string contentKey, DocumentAvailabilityType availabilityType)
        {
            // Single quotes in the key are doubled before it is inlined into the SQL, so O'Neil
            // becomes O''Neil and still reads as one string literal.
            var escapedContentKey = contentKey?.Replace("'", "''");
            // The CTE starts from the navigation rows whose ParentKey or ContentKey equals the key
            // and keeps adding rows whose ParentKey is a key already collected, so ContentCTE
            // holds the key and all its descendants, with UNION dropping duplicates. The outer
            // SELECT keeps documents mapped to any of those keys, and the whole text is wrapped in
            // parentheses for use as a subquery.
            var queryToMapTables = "(" +
                                   "WITH ContentCTE AS (SELECT DISTINCT ContentKey FROM " + DataAccess.TableInfoRetriever.GetTableName(typeof(NavigationItem)) + " " +
                                   "WHERE ParentKey = '" + escapedContentKey + "' OR ContentKey = '" + escapedContentKey + "' " +
                                   "UNION " +
                                   "SELECT nav.ContentKey FROM " + DataAccess.TableInfoRetriever.GetTableName(typeof(NavigationItem)) + " nav " +
                                   "INNER JOIN ContentCTE ccte ON nav.ParentKey = ccte.ContentKey) " +
                                   "SELECT * FROM " + DataAccess.TableInfoRetriever.GetTableName(typeof(DocumentItem)) + " " +
                                   "WHERE DocumentId IN (SELECT DocumentId From " + DataAccess.TableInfoRetriever.GetTableName(typeof(ContentDocumentsMap)) + " " +
                                   "WHERE ContentKey IN (SELECT * FROM ContentCTE))" +
                                   ")";

            // Unlike FindDocumentsFullText, these hits are not filtered on empty titles or reduced
            // to one row per DravevioDocumentId.
            var documentItemQueryResults = AsyncConnection.GetConnection().FtsQueryFromOtherQuery<DocumentFts, DocumentItem, int>(
                    textToSearch,
                    queryToMapTables,
                    availabilityType,
                    this.GetBusinessStreamQuery(),
                    " ORDER BY et." + nameof(DocumentItem.Title));

            return documentItemQueryResults;
        }

        /// <inheritdoc/>
        public IEnumerable<DocumentItem> FindDocumentsFullTextForContentKey(string textToSearch, string contentKey, DocumentAvailabilityType availabilityType)
        {
            // Only documents mapped directly to this content key are searched; its navigation
            // children are not followed.
            var queryToMapTables = "(" +
                                   "SELECT * FROM " + DataAccess.TableInfoRetriever.GetTableName(typeof(DocumentItem)) + " " +
                                   "WHERE DocumentId IN (SELECT DocumentId From " + DataAccess.TableInfoRetriever.GetTableName(typeof(ContentDocumentsMap)) + " " +
                                   "WHERE ContentKey = '" + contentKey?.Replace("'", "''") + "')" +
                                   ")";

            var documentItemQueryResults = AsyncConnection.GetConnection().FtsQueryFromOtherQuery<DocumentFts, DocumentItem, int>(
                   textToSearch,
                   queryToMapTables,
                   availabilityType,
                   this.GetBusinessStreamQuery(),
                   " ORDER BY et." + nameof(DocumentItem.Title));

            return documentItemQueryResults;
        }

        /// <inheritdoc/>
        public IEnumerable<DocumentItem> FindDocumentsFullTextForDravevioDocumentId(
            string textToSearch,
            string dravevioDocumentId,
            string dravevioDocumentPartId,
            DocumentAvailabilityType availabilityType)
        {
            // Both ids are inlined with single quotes doubled, and a row must match the id and the
            // part exactly.
            var query = "SELECT * FROM " + DataAccess.TableInfoRetriever.GetTableName(typeof(DocumentItem)) + " WHERE " + nameof(DocumentItem.DravevioDocumentId) + " ='" + dravevioDocumentId?.Replace("'", "''") + "' AND " + nameof(DocumentItem.DravevioDocumentPartId) + " ='" + dravevioDocumentPartId?.Replace("'", "''") + "'";
            // With search text, the rows are searched through the full-text helper together with
            // the business stream condition; with no text they are read directly and filtered
            // below.
            if (!string.IsNullOrEmpty(textToSearch))
            {
                return this.AsyncConnection.GetConnection().FtsQueryFromOtherQuery<DocumentFts, DocumentItem, int>(
                    textToSearch,
                    "(" + query + ")",
                    availabilityType,
                    this.GetBusinessStreamQuery(),
                    " ORDER BY et." + nameof(DocumentItem.Title)).ToList();
            }

            // On this path no business stream condition is applied, and availability is filtered
            // in memory instead of in SQL.
            var documentItems = this.AsyncConnection.GetConnection().Query<DocumentItem>(query);

            // External keeps rows whose IsInternal is false, Internal keeps those whose IsInternal
            // is true, and All leaves the list as read.
            if (availabilityType == DocumentAvailabilityType.External)
            {
                documentItems = documentItems.Where(documentItem => !documentItem.IsInternal).ToList();
            }
            else if (availabilityType == DocumentAvailabilityType.Internal)
            {
                documentItems = documentItems.Where(documentItem => documentItem.IsInternal).ToList();
            }

            return documentItems;
        }

        /// <inheritdoc/>
        public IEnumerable<DocumentItem> FindDocumentsFullTextPinyin(string textToSearch, DocumentAvailabilityType availabilityType)
        {
            // Follows the same flow as FindDocumentsFullText, but hits are ordered by TitlePinyin
            // both in SQL and before grouping. Rows are still dropped for an empty Title, not for
            // an empty TitlePinyin.
            var documentItemQueryResults = AsyncConnection.GetConnection().FtsQuery<DocumentFts, DocumentItem, int>(
                    textToSearch,
                    availabilityType,
                    this.GetBusinessStreamQuery(),
                    " ORDER BY et." + nameof(DocumentItem.TitlePinyin) + "");

            var docItemList = documentItemQueryResults.Where(e => !string.IsNullOrEmpty(e.Title))
                                                                       .OrderBy(e => e.TitlePinyin)
                                                                       .GroupBy(d => d.DravevioDocumentId)
                                                                       .Select(g => g.OrderByDescending(group => group.ChangedDate).Take(1)).ToList();
            var filteredList = new List<DocumentItem>();
            foreach (var list in docItemList)
            {
                filteredList.AddRange(list);
            }

            return filteredList;
        }
    }
}

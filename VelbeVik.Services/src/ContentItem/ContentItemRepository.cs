/*
 * Reads and writes ContentItem rows in the local SQLite store through the unit of work's
 * connection. Most methods build raw SQL using table names from TableInfoRetriever and then refine
 * the results in LINQ. Navigation rows link a child ContentKey to a ParentKey, and GetParent,
 * RemoveChildrenIfParentIsInternal and GetNonDocumentChildItems follow that link. Most reads drop
 * rows whose Type is not a defined ContentType value. When showInternals is false, a SQL filter is
 * added that treats a NULL IsInternal as not internal. Writes go through InsertOrReplace, which
 * skips keyless items and flattens ContentItemModel instances.
 */
namespace VelbeVik.Services.ContentItem
{
    using Navigation = VelbeVik.Services.Navigation.NavigationItem;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using DRAVEVIO.DRASALIN.CommunicationModel.Enum;
    using VelbeVik.Services.Base.Fts;
    using VelbeVik.Services.Base.Repository;
    using VelbeVik.Services.Base.UnitOfWork;
    using VelbeVik.Services.Utilities.DataAccess;
    using SQLite;

    public class ContentItemRepository : Repository<ContentItem>, IContentItemRepository
    {
        public ContentItemRepository(IUnitOfWork unitOfWork)
            : base(unitOfWork)
        {
        }

        /// <summary>
        /// IContentItemRepository implementations.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<ContentItem> GetProducts(bool showInternals)
        {
            // Only Product rows are read. The LINQ step then drops rows with a null or empty Title
            // and keeps the first row of each Title group, so two products with the same title
            // yield one result, in the order the query returned them.
            var query = $"SELECT * FROM {TableInfoRetriever.GetTableName(typeof(ContentItem))} WHERE {nameof(ContentItem.Type)} = {(int)ContentType.Product} ";
            if (!showInternals)
            {
                // The IS NULL branch is needed because NULL != 1 evaluates to NULL in SQL, which
                // would otherwise exclude rows that have no IsInternal value.
                query += "AND (IsInternal != 1 OR IsInternal IS NULL)";
            }
            return Connection
                .Query<ContentItem>(query)
                .Where(x => !string.IsNullOrEmpty(x.Title))
                .GroupBy(x => x.Title)
                .Select(g => g.First());
        }

        public IEnumerable<ContentItem> GetAllContents()
        {
            var query = $"SELECT * FROM {TableInfoRetriever.GetTableName(typeof(ContentItem))}";
            return Connection.Query<ContentItem>(query);
        }

        public IEnumerable<ContentItemInfo> GetAllNonDocuments()
        {
            // Builds one row per content key. Its Content joins the key, content, headline, title
            // and every linked Features text with spaces. IFNULL stops one missing column from
            // turning the whole concatenation into NULL, and the LEFT JOIN keeps items that have
            // no features. Only types below 256 are included.
            var query = @"SELECT c.Key AS Key, IFNULL(c.Key,'') || ' ' ||
                                    IFNULL(c.Content,'') || ' ' || IFNULL(c.Headline,'') || ' ' || IFNULL(c.Title,'') || ' '  || IFNULL(GROUP_CONCAT(f.Content, ' '),'') AS Content,
                                    c.Type AS ContentType
                            FROM Contents c
                            LEFT JOIN Features f ON f.ContentKey = c.Key
                            WHERE c.Type < 256
                            GROUP BY c.Key";
            return Connection.Query<ContentItemInfo>(query);
        }

        public IEnumerable<ContentItem> GetProductsPinyin(bool showInternals)
        {
            var query = $"SELECT * FROM {TableInfoRetriever.GetTableName(typeof(ContentItem))} WHERE {nameof(ContentItem.Type)} = {(int)ContentType.Product} ";
            if (!showInternals)
            {
                query += "AND (IsInternal != 1 OR IsInternal IS NULL) ";
            }

            // Duplicate titles are collapsed in SQL here, with SQLite choosing which row of each
            // group is returned, and the rows are sorted by TitlePinyin. Unlike GetProducts, empty
            // titles are not removed.
            query += "GROUP BY Title ORDER BY TitlePinyin";
            return Connection
                .Query<ContentItem>(query)
                .Where(contentItem => Enum.IsDefined(typeof(ContentType), contentItem.Type));
        }

        public ContentItem GetParent(string childKey)
        {
            // The parent is the item whose Key appears as ParentKey in a navigation row whose
            // ContentKey is childKey. A null childKey is bound as an empty string, and null is
            // returned when no parent with a defined type exists.
            var navigationTable = new Navigation().GetTableName();
            return Connection
                .Query<ContentItem>($"SELECT * FROM {TableInfoRetriever.GetTableName(typeof(ContentItem))} WHERE " +
                                    $"Key IN (SELECT ParentKey FROM {navigationTable} WHERE ContentKey = ?)", childKey ?? string.Empty)
                .FirstOrDefault(contentItem => Enum.IsDefined(typeof(ContentType), contentItem.Type));
        }

        public IEnumerable<ContentItem> FindProductsFullText(string textToSearch, bool showInternals, bool orderByTitlePinyIn = false)
        {
            // This ORDER BY text is handed to FtsQuery together with the search text and the
            // internal flag.
            var orderBy = " ORDER BY et.Title";
            if (orderByTitlePinyIn)
            {
                orderBy = " ORDER BY et.TitlePinyin";
            }

            // Full-text matches are narrowed to titled items of defined types outside the six
            // excluded types, then collapsed to the first item per title.
            var products = Connection
                .FtsQuery<ContentFts, ContentItem, string>(
                    textToSearch,
                    showInternals,
                    orderBy
                )
                .Where(
                    e =>
                        !string.IsNullOrEmpty(e.Title) &&
                        Enum.IsDefined(typeof(ContentType), e.Type) &&
                        e.Type != ContentType.Feature &&
                        e.Type != ContentType.JourneyConnect &&
                        e.Type != ContentType.JourneyConnectPowerIn &&
                        e.Type != ContentType.JourneyConnectPowerCookingFormula &&
                        e.Type != ContentType.WhyJourneyConnect &&
                        e.Type != ContentType.CustomerChallenges
                ).GroupBy(e => e.Title).Select(e => e.First());

            // Without internal access, a product is also hidden when any of its ancestors is
            // internal.
            if (!showInternals)
            {
                return RemoveChildrenIfParentIsInternal(products);
            }
            else
            {
                return products;
            }
        }

        private IEnumerable<ContentItem> RemoveChildrenIfParentIsInternal(IEnumerable<ContentItem> products)
        {
            // Removals go to a copy because the foreach below still enumerates products. Since
            // products is a lazy LINQ sequence, that loop evaluates it again.
            var nonInternal = products.ToList();
            foreach (var product in products)
            {
               var  key = product.Key;
               var  currentMenuItem = GetParent(key);

               // Walks up one parent per GetParent query until none is left. Example: if P's
               // parent A is not internal but A's parent B is, P is removed at B; any further
               // internal ancestors only repeat a Remove that does nothing.
               while (currentMenuItem != null)
                {
                    if (currentMenuItem.IsInternal)
                    {
                        nonInternal.Remove(product);
                    }
                    currentMenuItem = GetParent(currentMenuItem.Key);
                }
            }
            return nonInternal;
        }

        public async Task ClearNonDocumentContents()
        {
            //This is a massive deletion so we should enter a transaction to do it quickly.
            await UnitOfWork.EnterWriteTransaction();
            // Document and Group rows survive. Every other type, products included, is removed in
            // a single statement inside the transaction opened above.
            await AsyncConnection.ExecuteAsync($"DELETE FROM {TableInfoRetriever.GetTableName(typeof(ContentItem))} WHERE {nameof(ContentItem.Type)} NOT IN ({(int) ContentType.Document}, {(int) ContentType.Group})");
            // Commit the transaction to this connection so everyone else can see these changes.
            UnitOfWork.Commit();
        }

        public override async Task InsertOrReplace(ContentItem item)
        {
            // Null items and items without a Key are skipped silently, with no write.
            if (item != null && !string.IsNullOrEmpty(item.Key))
            {
                // Only an object whose exact type is ContentItemModel is converted. It is copied
                // into a plain ContentItem, without Benefits and Features, before the base insert.
                var strongTypedItem = item.GetType() == typeof(ContentItemModel) ? ((ContentItemModel)item).ConvertToContentItem() : item;
                await base.InsertOrReplace(strongTypedItem);
            }
        }

        public IEnumerable<ContentItem> GetBy(IEnumerable<string> contentKeys)
        {
            // Null keys become empty strings and each key gets its own placeholder; for example,
            // three keys give Key IN (?, ?, ?) bound to those three values. Boxing the keys to
            // object lets the array bind as the parameter list.
            var keys = contentKeys.Select(k => (object)(k ?? string.Empty)).ToArray();
            var query = $"SELECT * FROM {TableInfoRetriever.GetTableName(typeof(ContentItem))} WHERE Key IN (" + string.Join(", ", keys.Select(k => "?")) + ")";
            return Connection
                .Query<ContentItem>(query, keys)
                .Where(contentItem => Enum.IsDefined(typeof(ContentType), contentItem.Type));
        }

        public ContentItem GetBy(string contentKey)
        {
            // Unlike the multi-key GetBy, this overload excludes JourneyConnect items. A null key
            // is bound as an empty string.
            var query = $"SELECT * FROM {TableInfoRetriever.GetTableName(typeof(ContentItem))} WHERE {nameof(ContentItem.Key)} = ? " +
                            $"AND {nameof(ContentItem.Type)} != {(int)ContentType.JourneyConnect}";
            return Connection
                .Query<ContentItem>(query, contentKey ?? string.Empty)
                .FirstOrDefault(contentItem => Enum.IsDefined(typeof(ContentType), contentItem.Type));
        }

        public IEnumerable<ContentItem> GetNonDocumentChildItems(string parentKey, bool pinyinOrder, bool showInternals = true)
        {
           // Children are the items listed under parentKey in the navigation table, excluding
           // Document rows.
           var query = $"SELECT * FROM {TableInfoRetriever.GetTableName(typeof(ContentItem))} WHERE Key IN " +
                      $"(SELECT ContentKey FROM {new Navigation().GetTableName()} WHERE ParentKey =? )" +
                      $"AND Type != {(int)ContentType.Document} ";

            if (!showInternals)
            {
                query += "AND (IsInternal != 1 OR IsInternal IS NULL) ";
            }

            var items = Connection
                .Query<ContentItem>(query, parentKey)
                .Where(contentItem => Enum.IsDefined(typeof(ContentType), contentItem.Type));
            // Results are sorted by SortOrder, with ties broken by TitlePinyin or Title, and
            // materialized with ToList.
            return pinyinOrder ? items.OrderBy(ci => ci.SortOrder).ThenBy(ci => ci.TitlePinyin).ToList() : items.OrderBy(ci => ci.SortOrder).ThenBy(ci => ci.Title).ToList();
        }

        public IEnumerable<string> GetIndustriesContentKeys(List<int> industryIds)
        {
            // The ids are written into the SQL as quoted literals; for example, [3, 7] gives
            // IndustryId IN ('3', '7'). Distinct removes keys that are linked to several of the
            // ids.
            var query = $"SELECT ContentKey FROM {nameof(ContentItemIndustries)}" +
                        $" WHERE IndustryId IN ('" + string.Join("', '", industryIds) + "')";
            return Connection
                .Query<ContentItemIndustries>(query)
                .Select(x => x.ContentKey)
                .Distinct();
        }

        public IEnumerable<string> GetIAServicesContentKeys()
        {
            // Rows of ContentItemIAServices are read through the ContentItemIndustries type only
            // to get their ContentKey column.
            var query = "SELECT ContentKey FROM ContentItemIAServices";
            return Connection
                       .Query<ContentItemIndustries>(query)
                       .Select(x => x.ContentKey)
                       .Distinct();
        }

        public IEnumerable<string> GetRelationshipContentKeys(List<int> relationshipIds)
        {
            // Built the same way as GetIndustriesContentKeys, with the ids as quoted literals and
            // distinct keys returned.
            var query = $"SELECT ContentKey FROM {nameof(ContentItemRelationships)}" +
                        $" WHERE RelationshipId IN ('" + string.Join("', '", relationshipIds) + "')";
            return Connection
                .Query<ContentItemRelationships>(query)
                .Select(x => x.ContentKey)
                .Distinct();
        }
    }
}

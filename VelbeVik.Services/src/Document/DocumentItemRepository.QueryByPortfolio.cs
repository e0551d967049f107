/*
 * Fetches document items through portfolio membership. Each of the three queries joins documents
 * to PortfolioContent on DravevioDocumentId = ContentKey, then to Portfolio on Gid = PortfolioGid,
 * and filters on one portfolio condition. It then appends, in this order, the availability clause,
 * the business stream clause and GROUP BY DocumentId. Those AND appends form valid SQL only
 * because every base query already holds a WHERE. GetBusinessStreamQuery reads the ClientSetting
 * table on each call, so every method runs that lookup before its own query.
 */
namespace VelbeVik.Services.Document
{
    using DataAccess = VelbeVik.Services.Utilities.DataAccess;
    using System.Collections.Generic;
    using DRAVEVIO.DRASALIN.CommunicationModel.Enum;
    using VelbeVik.Services.Base.Repository;
    using VelbeVik.Services.Base.UnitOfWork;
    using VelbeVik.Services.ClientSettings;
    using VelbeVik.Services.Portfolio;
    using VelbeVik.Services.Utilities.DataAccess;

    /// <summary>
    /// Represents the built-in repository for the document items.
    /// </summary>
    public partial class DocumentItemRepository : Repository<DocumentItem>, IDocumentItemRepository
    {
        /// <summary>
        /// The enum value is inlined by name through interpolation, so the Portfolio Name must
        /// equal the enum member's text.
        /// </summary>
        public IEnumerable<DocumentItem> GetByPortfolioName(DocumentAvailabilityType availabilityType, PortfolioContainerType portfolioName)
        {
            // Portfolio content refers to documents by DravevioDocumentId, not by the integer
            // DocumentId. Every document row with that DravevioDocumentId, whatever its part id,
            // matches the same content row.
            var query = "SELECT DISTINCT " + DataAccess.TableInfoRetriever.GetTableName(typeof(DocumentItem)) + ".* FROM " + DataAccess.TableInfoRetriever.GetTableName(typeof(DocumentItem)) +
                        " JOIN " + DataAccess.TableInfoRetriever.GetTableName(typeof(PortfolioContent)) + " ON " + DataAccess.TableInfoRetriever.GetTableName(typeof(DocumentItem)) + "." + nameof(DocumentItem.DravevioDocumentId) +
                        " = " + DataAccess.TableInfoRetriever.GetTableName(typeof(PortfolioContent)) + "." + nameof(PortfolioContent.ContentKey) +
                        " JOIN " + DataAccess.TableInfoRetriever.GetTableName(typeof(Portfolio)) + " ON " + DataAccess.TableInfoRetriever.GetTableName(typeof(Portfolio)) + "." + nameof(Portfolio.Gid) +
                        " = " + DataAccess.TableInfoRetriever.GetTableName(typeof(PortfolioContent)) + "." + nameof(PortfolioContent.PortfolioGid) + " " +
                        $"WHERE {nameof(Portfolio.Name)} = '{portfolioName}'";

            // The base query holds WHERE, so the helper and the business stream clause both join
            // with AND.
            query += DocAvailabilityTypeQuery(query, availabilityType);
            // For a specific stream the clause is a single comparison. For All it is a
            // parenthesised IS NULL OR test, and the parentheses keep that OR from escaping the
            // ANDs before it. For example, with All stored, rows with no BusinessStream pass along
            // with rows whose value matches.
            query += " AND " + this.GetBusinessStreamQuery();
            // The join can repeat a document across portfolio rows; grouping keeps one row per
            // DocumentId.
            query += " GROUP BY DocumentId";

            // The query has no placeholders, because the portfolio name and every other value are
            // inlined, so no arguments are passed.
            return this.AsyncConnection.GetConnection().Query<DocumentItem>(query);
        }

        /// <summary>
        /// Apart from the availability type, no caller value enters the SQL. The result depends
        /// only on stored portfolio flags, the availability filter and the stored business stream.
        /// </summary>
        public IEnumerable<DocumentItem> GetFromPredefinedPortfolios(DocumentAvailabilityType availabilityType)
        {
            // Documents join portfolios through PortfolioContent.ContentKey = DravevioDocumentId. Four
            // named portfolios are excluded, along with deleted, hidden and non-predefined ones.
            var query = "SELECT DISTINCT " + DataAccess.TableInfoRetriever.GetTableName(typeof(DocumentItem)) + ".* FROM " + DataAccess.TableInfoRetriever.GetTableName(typeof(DocumentItem)) +
                        " JOIN " + DataAccess.TableInfoRetriever.GetTableName(typeof(PortfolioContent)) + " ON " + DataAccess.TableInfoRetriever.GetTableName(typeof(DocumentItem)) + "." + nameof(DocumentItem.DravevioDocumentId) +
                        " = " + DataAccess.TableInfoRetriever.GetTableName(typeof(PortfolioContent)) + "." + nameof(PortfolioContent.ContentKey) +
                        " JOIN " + DataAccess.TableInfoRetriever.GetTableName(typeof(Portfolio)) + " ON " + DataAccess.TableInfoRetriever.GetTableName(typeof(Portfolio)) + "." + nameof(Portfolio.Gid) +
                        " = " + DataAccess.TableInfoRetriever.GetTableName(typeof(PortfolioContent)) + "." + nameof(PortfolioContent.PortfolioGid)
                        + $" WHERE {nameof(Portfolio.Name)} NOT IN ({KeyDocumentsString}, {FavoritesString}, {ExclusiveDocumentsString}, {LorviRioString}) AND {nameof(Portfolio.IsDeleted)} = 0 AND {nameof(Portfolio.IsHidden)} = 0 AND {nameof(Portfolio.IsPredefined)} = 1 ";

            // Here the helper always finds the WHERE and returns an AND clause on IsInternal, or
            // nothing for All.
            query += DocAvailabilityTypeQuery(query, availabilityType);
            query += " AND " + this.GetBusinessStreamQuery();
            query += " GROUP BY DocumentId";

            return this.AsyncConnection.GetConnection().Query<DocumentItem>(query);
        }

        /// <summary>
        /// The filter is on PortfolioContent.ParentGid. Unlike GetFromPredefinedPortfolios,
        /// portfolios are not filtered here by IsDeleted, IsHidden or IsPredefined.
        /// </summary>
        public IEnumerable<DocumentItem> GetByPortfolioParentId(DocumentAvailabilityType availabilityType, string id)
        {
            // Selects documents in every portfolio whose parent has the given id; the id is bound
            // as a parameter.
            var query = "SELECT DISTINCT " + DataAccess.TableInfoRetriever.GetTableName(typeof(DocumentItem)) + ".* FROM " + DataAccess.TableInfoRetriever.GetTableName(typeof(DocumentItem)) +
                        " JOIN " + DataAccess.TableInfoRetriever.GetTableName(typeof(PortfolioContent)) + " ON " + DataAccess.TableInfoRetriever.GetTableName(typeof(DocumentItem)) + "." + nameof(DocumentItem.DravevioDocumentId) +
                        " = " + DataAccess.TableInfoRetriever.GetTableName(typeof(PortfolioContent)) + "." + nameof(PortfolioContent.ContentKey) +
                        " JOIN " + DataAccess.TableInfoRetriever.GetTableName(typeof(Portfolio)) + " ON " + DataAccess.TableInfoRetriever.GetTableName(typeof(Portfolio)) + "." + nameof(Portfolio.Gid) +
                        " = " + DataAccess.TableInfoRetriever.GetTableName(typeof(PortfolioContent)) + "." + nameof(PortfolioContent.PortfolioGid) + " " +
                        $"WHERE {nameof(PortfolioContent.ParentGid)} = ?";

            query += DocAvailabilityTypeQuery(query, availabilityType);
            query += " AND " + this.GetBusinessStreamQuery();
            query += " GROUP BY DocumentId";

            // The id fills the only placeholder, and the appended clauses add none, so the query
            // takes exactly one argument.
            return this.AsyncConnection.GetConnection().Query<DocumentItem>(query, id);
        }
    }
}

/*
 * Reads, deletes and reorders portfolio content rows in one table whose name comes from
 * TableInfoRetriever, running SQL directly on the connection of the base IsolatedRepository. Reads
 * map stored rows to the communication-model DTOs. Deletes each enter a write transaction from the
 * unit of work and commit afterward. Moves load the sibling rows, reorder them in memory, renumber
 * SortOrder from zero and save each row through the base Update. Guids are written into SQL in the
 * 32-digit 'N' format, so stored PortfolioGid, ParentGid and ContentKey values must use that
 * format to match, while string keys are bound as parameters with null turned into an empty
 * string.
 */
using PortfolioContentType = DRAVEVIO.DRASALIN.CommunicationModel.Enum.ContentType;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DRAVEVIO.DRASALIN.CommunicationModel.Enum;
using DRAVEVIO.DRASALIN.CommunicationModel.Model.Portfolio;
using VelbeVik.Services.Base.Repository;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.Portfolio.Strategies;
using VelbeVik.Services.Pis;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Utilities.DataAccess;
using Newtonsoft.Json;
using PortfolioContentDTO = DRAVEVIO.DRASALIN.CommunicationModel.Model.Portfolio.PortfolioContent;

namespace VelbeVik.Services.Portfolio
{
    public class PortfolioContentIsolatedRepository : IsolatedRepository<PortfolioContent, PortfolioContentDTO>
    {
        public PortfolioContentIsolatedRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {

        }

        public IList<PortfolioContentDTO> GetPortfolioContentsByPortfolioGid(Guid portfolioId)
        {
            // Rows come back ordered by SortOrder, so the mapped list keeps display order; a
            // portfolio with no rows gives an empty list.
            var query = $"SELECT * FROM {TableInfoRetriever.GetTableName(typeof(PortfolioContent))} WHERE PortfolioGid = '{portfolioId:N}' ORDER BY SortOrder ASC";

            var portfolioContent = AsyncConnection.GetConnection().Query<PortfolioContent>(query).ToList();

            return portfolioContent.Map<List<PortfolioContentDTO>>();
        }

        public PortfolioContentDTO GetFolder(Guid folderGuid)
        {
            // ContentKey holds the folder guid here; LIMIT 1 plus FirstOrDefault yields at most
            // one row, and null is passed to Map when nothing matches.
            var query = $"SELECT * FROM {TableInfoRetriever.GetTableName(typeof(PortfolioContent))} WHERE ContentKey = '{folderGuid:N}' LIMIT 1";

            var portfolioContent = AsyncConnection.GetConnection().Query<PortfolioContent>(query).FirstOrDefault();

            return portfolioContent.Map<PortfolioContentDTO>();
        }

        public IList<PortfolioContentDTO> GetPortfolioContentsByFolderGid(string folderGid)
        {
            // Returns direct children only, not deeper descendants; a null folderGid is bound as
            // an empty string, so it matches rows whose ParentGid is an empty string but not rows
            // where it is NULL.
            var query = "SELECT * FROM " + TableInfoRetriever.GetTableName(typeof(PortfolioContent)) + " WHERE ParentGid = ? ORDER BY SortOrder ASC";
            var portfolioContent = AsyncConnection.GetConnection().Query<PortfolioContent>(query, folderGid ?? string.Empty).ToList();

            return portfolioContent.Map<List<PortfolioContentDTO>>();
        }

        public IList<PortfolioContentDTO> GetPortfolioContentsByPortfolioGid(string portfolioGid)
        {
            // Matching on ParentGid too means a folder key passed here also brings back that
            // folder's direct children, all in one list sorted by SortOrder.
            var query = "SELECT * FROM " + TableInfoRetriever.GetTableName(typeof(PortfolioContent)) + " WHERE PortfolioGid = ? OR ParentGid = ? ORDER BY SortOrder ASC";
            var portfolioContents = AsyncConnection.GetConnection().Query<PortfolioContent>(query, portfolioGid ?? string.Empty, portfolioGid ?? string.Empty).ToList();

            return portfolioContents.Map<List<PortfolioContentDTO>>();
        }

        public IList<PortfolioContentDTO> GetPortfolioContentsForUploadByPortfolioGid(Guid portfolioId)
        {
            // Only these linked item types are returned for upload; any other type, such as a
            // local document, is left out.
            return GetPortfolioContentsByPortfolioGid(portfolioId).Where(pcd => pcd.LinkedItemType == LinkedItemType.DOCUMENT
                                                                                || pcd.LinkedItemType == LinkedItemType.Folder
                                                                                || pcd.LinkedItemType == LinkedItemType.DRAVEVIO_DOCUMENT
                                                                                || pcd.LinkedItemType == LinkedItemType.DRAVEVIO_DOCUMENT_PART
                                                                                || pcd.LinkedItemType == LinkedItemType.SUBPRODUCT
                                                                                || pcd.LinkedItemType == LinkedItemType.DRAVEVIO_DOCUMENT_PART_PAGE).ToList();
        }

        public IList<PortfolioContentDTO> GetExclusiveDocumentsVisibleInFavoritesForNonLogged()
        {
            // Not limited to one portfolio: every flagged row in the table is returned.
            var query = "SELECT * FROM " + TableInfoRetriever.GetTableName(typeof(PortfolioContent)) + " WHERE IsVisibleInFavoritesForNonLogged = 1 ORDER BY SortOrder ASC";
            var portfolioContent = AsyncConnection.GetConnection().Query<PortfolioContent>(query).ToList();

            return portfolioContent.Map<List<PortfolioContentDTO>>();
        }

        public async Task DeletePortfolioContentByGid(Guid portfolioId, string portfolioContentKey)
        {
            // Every row in the portfolio with this ContentKey is removed, so repeated entries of
            // the same item go together.
            var query = $"DELETE FROM {TableInfoRetriever.GetTableName(typeof(PortfolioContent))} WHERE PortfolioGid = '{portfolioId:N}' AND ContentKey = ?";

            // The write transaction is entered before the statement and committed after it; if
            // ExecuteAsync throws, Commit is not reached.
            await UnitOfWork.EnterWriteTransaction();
            await AsyncConnection.ExecuteAsync(query, portfolioContentKey ?? string.Empty);
            UnitOfWork.Commit();
        }

        public async Task DeletePortfolioContentById(int id)
        {
            // Deletes the rows with this Id, whatever portfolio they belong to.
            var query = $"DELETE FROM {TableInfoRetriever.GetTableName(typeof(PortfolioContent))} WHERE Id = {id}";

            await UnitOfWork.EnterWriteTransaction();
            await AsyncConnection.ExecuteAsync(query);
            UnitOfWork.Commit();
        }

        public async Task DeleteFolderContentsRecursive(string folderKey, Guid portfolioGuid)
        {
            // The recursive CTE starts with the direct children of folderKey within the portfolio,
            // then keeps adding rows whose ParentGid equals a ContentKey already gathered, so
            // nested folders of any depth are covered; UNION drops repeated rows. The folder row
            // itself is not in the set, only its descendants, and the recursive step does not
            // filter by portfolio.
            var query = "WITH ContentCTE AS (SELECT * FROM " + TableInfoRetriever.GetTableName(typeof(PortfolioContent)) +
                        " WHERE ParentGid = ? " +
                        $"AND PortfolioGid = '{portfolioGuid:N}' UNION " +

                        "SELECT " + TableInfoRetriever.GetTableName(typeof(PortfolioContent)) + ".* FROM " +
                        TableInfoRetriever.GetTableName(typeof(PortfolioContent)) + ", ContentCTE WHERE " +
                        TableInfoRetriever.GetTableName(typeof(PortfolioContent)) +
                        ".ParentGid = ContentCTE.ContentKey) DELETE FROM " +
                        TableInfoRetriever.GetTableName(typeof(PortfolioContent)) + " WHERE Id IN (SELECT Id FROM ContentCTE)";

            await UnitOfWork.EnterWriteTransaction();
            await AsyncConnection.ExecuteAsync(query, folderKey ?? string.Empty);
            UnitOfWork.Commit();
        }

        public async Task DeletePortfolioContents(Guid portfolioId)
        {
            // Removes all rows whose PortfolioGid matches, whatever their ParentGid.
            var query = $"DELETE FROM {TableInfoRetriever.GetTableName(typeof(PortfolioContent))} WHERE PortfolioGid = '{portfolioId:N}'";

            await UnitOfWork.EnterWriteTransaction();
            await AsyncConnection.ExecuteAsync(query);
            UnitOfWork.Commit();
        }

        /// <summary>
        /// Returns the SortOrder for a new item appended at the end of one level. With parentId
        /// left at its default the level is the portfolio top (ParentGid NULL or empty); otherwise
        /// it is that folder's children. Example: siblings with SortOrder 0, 1 and 4 give 5; no
        /// siblings give 0.
        /// </summary>
        public int GetNextMaxSortOrderInPortfolio(Guid portfolioId, Guid parentId = new Guid())
        {
            string parentIdCondition;
            if (parentId == new Guid())
            {
                parentIdCondition = "COALESCE(ParentGid, '') = ''";
            }
            else
            {
                parentIdCondition = $"ParentGid = '{parentId:N}'";
            }

            var query = $"SELECT * FROM {TableInfoRetriever.GetTableName(typeof(PortfolioContent))} WHERE PortfolioGid = '{portfolioId:N}' AND {parentIdCondition}";
            var portfolios = AsyncConnection.GetConnection().Query<PortfolioContent>(query);

            if (portfolios.Count > 0)
            {
                return portfolios.Select(portfolio => portfolio.SortOrder).Max() + 1;
            }

            return 0;
        }

        public bool IsAddedToAnyPortfolio(string dravevioDocumentId, string dravevioDocumentPartId)
        {
            // Null ids become empty strings, so a null part id only matches rows whose
            // DravevioDocumentPartId is an empty string. The count is not limited to one
            // portfolio.
            var query = "SELECT COUNT (*) FROM " + TableInfoRetriever.GetTableName(typeof(PortfolioContent)) + " WHERE ContentKey = ? AND DravevioDocumentPartId = ?";
            return AsyncConnection.GetConnection().ExecuteScalar<int>(query, dravevioDocumentId ?? string.Empty, dravevioDocumentPartId ?? string.Empty) != 0;
        }

        public async Task MovePortfolioContent(Guid portfolioId, int contentId, int newSortOrder)
        {
            // Only top-level rows of the portfolio take part; items inside folders are reordered
            // by MoveFolderContent.
            var query = $"SELECT * FROM {TableInfoRetriever.GetTableName(typeof(PortfolioContent))} WHERE " +
                $"PortfolioGid = '{portfolioId:N}' AND COALESCE(ParentGid, '') = '' ORDER BY SortOrder";
            var portfolioContents = AsyncConnection.GetConnection().Query<PortfolioContent>(query).ToList();

            // Single throws if no loaded row has this Id, for example when the item sits inside a
            // folder.
            var portfolioContent = portfolioContents.Single(e => e.Id == contentId);

            portfolioContents.Remove(portfolioContent);

            // newSortOrder is an index into the list after removal, from 0 up to its count; a
            // larger value makes Insert throw. Example: A=0, B=1, C=2; moving C to 0 gives C, A,
            // B, renumbered 0, 1, 2.
            portfolioContents.Insert(newSortOrder, portfolioContent);

            FixSortOrders(portfolioContents);

            // Each sibling is saved, not just the moved one, because renumbering can change every
            // SortOrder.
            foreach (var content in portfolioContents)
            {
                await base.Update(content);
            }
        }

        public async Task MoveFolderContent(string folderGid, int contentId, int newSortOrder)
        {
            // Siblings are found by ParentGid alone, without a portfolio condition.
            var query = "SELECT * FROM " + TableInfoRetriever.GetTableName(typeof(PortfolioContent)) + " WHERE " +
                "ParentGid = ? ORDER BY SortOrder ASC";
            var portfolioContents = AsyncConnection.GetConnection().Query<PortfolioContent>(query, folderGid ?? string.Empty).ToList();

            var portfolioContent = portfolioContents.Single(e => e.Id == contentId);

            portfolioContents.Remove(portfolioContent);

            portfolioContents.Insert(newSortOrder, portfolioContent);

            FixSortOrders(portfolioContents);

            foreach (var content in portfolioContents)
            {
                await base.Update(content);
            }
        }

        /// <summary>
        /// Gives consecutive SortOrder values from 0 in enumeration order, closing any gaps or
        /// repeats left in the stored values.
        /// </summary>
        static void FixSortOrders(IEnumerable<PortfolioContent> contents)
        {
            var counter = 0;
            foreach (var content in contents)
            {
                content.SortOrder = counter;
                ++counter;
            }
        }

        public string[] GetMissingSubProductsPortfolioContents()
        {
            // Collects distinct keys of sub-product content whose ContentKey has no matching Id in
            // the sub-product table; NULL and empty keys are left out first.
            var query = "SELECT DISTINCT ContentKey FROM " + TableInfoRetriever.GetTableName(typeof(PortfolioContent)) +
                        " WHERE " + $" ContentType = {(int)PortfolioContentType.SubProduct} " +
                        "AND ContentKey IS NOT NULL AND ContentKey <> '' AND " +
                        $" ContentKey NOT IN (SELECT s.Id FROM {TableInfoRetriever.GetTableName(typeof(SubProductData))} s)";

            var missingSubProducts = AsyncConnection.GetConnection().Query<MissingSubProductDto>(query);

            return missingSubProducts.Select(c => c.ContentKey).ToArray();
        }

        /// <summary>
        /// Row shape for the single ContentKey column that the query above selects.
        /// </summary>
        class MissingSubProductDto
        {
            public string ContentKey { get; set; }
        }
    }
}

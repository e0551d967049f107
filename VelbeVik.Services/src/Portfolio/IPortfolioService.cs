/*
 * Central contract for portfolios and their contents. It reads key documents, favorites, exclusive
 * and predefined items, and creates, edits and removes portfolios and folders. It adds, removes
 * and reorders contents, handles sales mode, and detaches or deletes user portfolios. Most changes
 * return Task, while most reads are synchronous. Portfolios and folders are addressed by Guid,
 * while reordering uses an int content id and an int sort order.
 */
using DRAVEVIO.DRASALIN.CommunicationModel.Model.Portfolio;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VelbeVik.Services.Document;

namespace VelbeVik.Services.Portfolio
{
    public interface IPortfolioService
    {
        Task CleanDataConnectedWithSalesMode();

        IReadOnlyList<PortfolioContainer> GetPortfolioContainers(bool includeFolders);

        PortfolioMeta GetKeyDocuments();

        PortfolioMeta GetFavorites();

        PortfolioMeta GetExclusiveDocuments();

        Task<IEnumerable<DRAVEVIO.DRASALIN.CommunicationModel.Model.Portfolio.PortfolioContent>> GetHiddenPortfolioDownloaded();

        /// <summary>
        /// useBackUp defaults to false.
        /// </summary>
        Task<PortfolioMeta> GetFavoritesDocumentationSection(bool useBackUp = false);

        PortfolioMeta GetPortfolioByGid(Guid portfolioGid);

        IList<PortfolioContentBO> GetPortfolioItems(PortfolioMeta portfolio);

        Task<Guid> CreatePortfolioAsync(string name, string headline);

        Task RemovePortfolioAsync(Guid portfolioId);

        Task EditPortfolioAsync(Guid portfolio, string title, string headline);

        /// <summary>
        /// When parentId is omitted it is default(Guid), that is Guid.Empty.
        /// </summary>
        Task AddContentToPortfolioAsync(PortfolioContentBO content, Guid portfolioId, Guid parentId = default(Guid));

        Task AddContentToPortfolioFolderAsync(string folderGid, PortfolioContentBO content, Guid portfolioGid);

        Task RemoveContentFromPortfolioAsync(PortfolioContentBO content, Guid portfolioGid);

        Task MovePortfolioContentAsync(Guid portfolioId, int movedContentId, int newSortOrder);

        /// <summary>
        /// Returns object, so callers must cast the navigation item to the type they expect.
        /// </summary>
        object GetNavigationItem(PortfolioContentBO portfolioItem);

        Task SetSalesModeForPortfolioAsync(Guid portfolioGid, Guid currentFolderGid);

        IList<PortfolioContentBO> GetPortfolioItemsForSalesMode(bool includeDocuments);

        PortfolioMeta GetSelectedPortfolio();

        Task DeleteUserPortfoliosAsync();

        Task DetachPortfoliosFromUserAsync();

        bool AnyPortfoliosAttachedToUser();

        IReadOnlyList<PortfolioContentBO> GetAllPredefinedContents(bool includeExclusivesAndKeyDocuments);

        PortfolioContentBO GetFolder(Guid folderGuid);

        IList<PortfolioContentBO> GetFolderSubItems(PortfolioContentBO folder);

        Task<Guid> CreateFolderAsync(string folderName, Guid parentFolderGid, Guid portfolioGid);

        Task EditFolderAsync(Guid folderGid, string newName);

        Task MoveFolderContentAsync(PortfolioContentBO folder, int contentId, int newSortOrder);

        /// <summary>
        /// This overload of GetPortfolioItems takes a Guid and the predefined flag instead of a
        /// PortfolioMeta.
        /// </summary>
        IList<PortfolioContentBO> GetPortfolioItems(Guid portfolioGid, bool isPredefined);

        IList<DocumentItem> GetLorviRioDocuments();

        IList<PortfolioContentBO> GetExclusiveDocumentsVisibleInFavoritesForNonLogged();

        /// <summary>
        /// Unlike most changes here, this one is synchronous and returns nothing to await.
        /// </summary>
        void SetDownloadedToHidden();

        PortfolioMeta GetLorviRioPortfolio();
    }
}

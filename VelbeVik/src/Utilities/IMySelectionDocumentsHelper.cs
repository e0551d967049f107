/*
 * Handles pasting portfolios, single items and folders from clipboard text. Each call also takes
 * the names or keys already present, so they can be compared against what is pasted. Folder
 * content can be read and copied between folder and portfolio ids.
 */
using VelbeVik.Models;
using VelbeVik.Services.Portfolio;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VelbeVik.Utilities
{
    public interface IMySelectionDocumentsHelper
    {
        Task PastePortfolio(string clipboardContent, IList<string> existingPortfoliosNames);
        /// <summary>
        /// Only this paste returns a bool, and only this one also takes URL items.
        /// </summary>
        Task<bool> PasteSingleContent(string clipboardContent, string currentFolderGuid, Guid portfolioGuid, IList<string> existingItemsContentKeys, IList<UrlItemModel> urlItems);
        Task PasteFolder(string clipboardContent, string currentFolderGuid, Guid portfolioGuid, IList<string> existingFoldersNames);
        IList<PortfolioContentBO> GetFolderContent(PortfolioContentBO folder);
        /// <summary>
        /// oldFolderGuid arrives as a string, while folderGid and portfolioGuid are Guid values.
        /// </summary>
        Task FillFolderContent(IList<PortfolioContentBO> portfolioContent, string oldFolderGuid, Guid folderGid, Guid portfolioGuid);
    }
}

/*
 * Pastes portfolios, folders and single content items from JSON clipboard text into the portfolio
 * service, rebuilding folder trees under new ids. A pasted portfolio or folder gets underscores
 * appended to its name until the name is unused. Root folders are created first. FillFolderContent
 * then walks the flat content list recursively, finding each folder's children by comparing their
 * ParentGuid with the old folder's ContentKey. Content items have their Id cleared before they are
 * added. A single-item paste asks the user for confirmation before adding an item that already
 * exists.
 */
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using VelbeVik.Models;
using VelbeVik.Services.Language;
using VelbeVik.Services.Portfolio;
using VelbeVik.Services.Utilities.Messaging;
using VelbeVik.SubViews.Portfolios;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace VelbeVik.Utilities
{
    public class MySelectionDocumentsHelper : IMySelectionDocumentsHelper
    {
        private readonly IPortfolioService _portfolioService;
        private readonly IPopupManager _popupManager;

        public MySelectionDocumentsHelper()
        {
            // Both services come from the static resolver at construction, so they must be
            // registered before this helper is created.
            _portfolioService = Resolver.Resolve<IPortfolioService>();
            _popupManager = Resolver.Resolve<IPopupManager>();
        }

        public async Task PastePortfolio(string clipboardContent, IList<string> existingPortfoliosNames)
        {
            // The text must deserialize to a PortfolioModel; invalid JSON makes JsonConvert throw
            // before anything is created.
            var portfolioCopyModel = JsonConvert.DeserializeObject<PortfolioModel>(clipboardContent);

            portfolioCopyModel.PortfolioContainer.Name = GetName(portfolioCopyModel.PortfolioContainer.Name, existingPortfoliosNames);

            var portfolioGuid = await _portfolioService.CreatePortfolioAsync(portfolioCopyModel.PortfolioContainer.Name, 
                                                                             portfolioCopyModel.PortfolioContainer.Headline);


            // Root folders are those whose ParentGuid is Guid.Empty; nested folders are created
            // later through FillFolderContent.
            var folders = portfolioCopyModel.PortfolioContent.Where(c => c.Type == DRAVEVIO.DRASALIN.CommunicationModel.Enum.LinkedItemType.Folder && c.ParentGuid == Guid.Empty).ToList();
            if (folders.Any())
            {
                foreach(var folder in folders)
                {
                    // Because ParentGuid is Guid.Empty here, each folder is created at the
                    // portfolio root. Its old ContentKey then locates its children in the pasted
                    // list.
                    var folderGuid  = await _portfolioService.CreateFolderAsync(folder.Name, folder.ParentGuid, portfolioGuid);

                    await FillFolderContent(portfolioCopyModel.PortfolioContent, folder.ContentKey, folderGuid, portfolioGuid);
                }
            }

            // Root-level items are added after all folders; items inside folders were already
            // added by FillFolderContent.
            foreach (var content in portfolioCopyModel.PortfolioContent.Where(c => c.Type != DRAVEVIO.DRASALIN.CommunicationModel.Enum.LinkedItemType.Folder && c.ParentGuid == Guid.Empty))
            {
                content.Id = null;

                await _portfolioService.AddContentToPortfolioAsync(content, portfolioGuid);
            }
        }

        public async Task<bool> PasteSingleContent(string clipboardContent, string currentFolderGuid, Guid portfolioGuid, 
                                                   IList<string> existingItemsContentKeys, IList<UrlItemModel> urlItems)
        {
            var portfolio = JsonConvert.DeserializeObject<PortfolioContentBO>(clipboardContent);

            // An ordinary item is a duplicate when its ContentKey is already present. A web link
            // is a duplicate when some existing link has the same Url and some link, possibly a
            // different one, has the same name.
            if ((portfolio.ContentType != CarouselItemContentType.WebLinkItem && existingItemsContentKeys.Contains(portfolio.ContentKey)) ||   // standard full matching match ContentKey
                (portfolio.ContentType == CarouselItemContentType.WebLinkItem && urlItems.Any(u => u.Url == portfolio.Url) && urlItems.Any(u => u.UrlName == portfolio.Name))) // web link match Url and Name
            {
                // Declining the dialog returns false and adds nothing; accepting continues to the
                // add.
                if (!await _popupManager.DisplayAlert("Settings_About_Text_ColoredAppName".Localize(),
                                                      "MySelection_ConfirmDuplicatedContent_Title".Localize(),
                                                      "MySelection_ConfirmDuplicatedContent_Yes".Localize(),
                                                      "MySelection_ConfirmDuplicatedContent_No".Localize()))
                {
                    return false;
                }
            }

            portfolio.Id = null;

            // An empty folder id adds the item to the portfolio root; any other value adds it into
            // that folder.
            if (string.IsNullOrEmpty(currentFolderGuid))
            {
                await _portfolioService.AddContentToPortfolioAsync(portfolio, portfolioGuid);
            }
            else
            {
                await _portfolioService.AddContentToPortfolioFolderAsync(currentFolderGuid, portfolio, portfolioGuid);
            }

            return true;
        }

        public async Task PasteFolder(string clipboardContent, string currentFolderGuid, Guid portfolioGuid, IList<string> existingFoldersNames)
        {
            var folderModel = JsonConvert.DeserializeObject<FolderModel>(clipboardContent);

            folderModel.Folder.Name = GetName(folderModel.Folder.Name, existingFoldersNames);

            // The TryParse result is ignored, so an empty or unparsable id leaves Guid.Empty and
            // the new folder lands at the root.
            Guid.TryParse(currentFolderGuid, out var currentFolder);
            var folderGuid = await _portfolioService.CreateFolderAsync(folderModel.Folder.Name, currentFolder, portfolioGuid);

            // Children are looked up in FolderContent by the copied folder's ContentKey.
            await FillFolderContent(folderModel.FolderContent, folderModel.Folder.ContentKey, folderGuid, portfolioGuid);
        }

        /// <summary>
        /// Flattens a folder's subtree depth-first. Each subfolder's descendants come before the
        /// subfolder itself, and the starting folder is not included.
        /// </summary>
        public IList<PortfolioContentBO> GetFolderContent(PortfolioContentBO folder)
        {
            var resultItems = new List<PortfolioContentBO>();
            var items = _portfolioService.GetFolderSubItems(folder);

            foreach (var item in items)
            {
                if (item.Type == DRAVEVIO.DRASALIN.CommunicationModel.Enum.LinkedItemType.Folder)
                {
                    resultItems.AddRange(GetFolderContent(item));
                }

                resultItems.Add(item);
            }

            return resultItems;
        }

        public async Task FillFolderContent(IList<PortfolioContentBO> portfolioContent, string oldFolderGuid, Guid folderGid, Guid portfolioGuid)
        {
            // ParentGuid is formatted as 32 lowercase hex digits without hyphens and compared
            // ordinally with the old key, so keys in any other form match no children.
            foreach (var content in portfolioContent.Where(c => c.ParentGuid.ToString("N") == oldFolderGuid))
            {
                if (content.Type == DRAVEVIO.DRASALIN.CommunicationModel.Enum.LinkedItemType.Folder)
                {
                    // The subfolder is created under the new parent. Recursion then continues with
                    // its old key and its new id.
                    var newFolderGuid = await _portfolioService.CreateFolderAsync(content.Name, folderGid, portfolioGuid);

                    await FillFolderContent(portfolioContent, content.ContentKey, newFolderGuid, portfolioGuid);
                }
                else
                {
                    content.Id = null;
                    // The item goes into the new folder, addressed by its id in the same 32-digit
                    // format.
                    await _portfolioService.AddContentToPortfolioFolderAsync(folderGid.ToString("N"), content, portfolioGuid);
                }
            }
        }

        /// <summary>
        /// Appends underscores until the name exactly and case-sensitively matches no existing
        /// name. For example, "Report" with "Report" and "Report_" already taken becomes
        /// "Report__".
        /// </summary>
        private string GetName(string currentName, IList<string> existingNames)
        {
            var nameStringBuilder = new StringBuilder(currentName);

            while (existingNames.Any(c => c.Equals(nameStringBuilder.ToString())))
            {
                nameStringBuilder.Append("_");
            }

            return nameStringBuilder.ToString();
        }
    }
}

/*
 * Runs the context-menu actions for saved portfolio entries by passing each request to the
 * matching service: removals go to the portfolio service, mail goes to the mail composer, opening
 * and sharing go to the external-app and share services, and copying goes to the clipboard. A
 * mixed selection is first split by runtime type into content items and containers, and each group
 * is handled by its own removal overload. Every removal overload asks for confirmation through a
 * shared popup first and changes nothing if the user declines. The helper keeps no state of its
 * own beyond the services it receives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DRAVEVIO.DRASALIN.CommunicationModel.Enum;
using DRAVEVIO.DRASALIN.CommunicationModel.Interfaces;
using DRAVEVIO.DRASALIN.CommunicationModel.Model.Portfolio;
using VelbeVik.Navigator;
using VelbeVik.Services.Clipboard;
using VelbeVik.Services.Document;
using VelbeVik.Services.Language;
using VelbeVik.Services.Mail;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Pis;
using VelbeVik.Services.Portfolio;
using VelbeVik.Services.Share;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Utilities.Messaging;
using VelbeVik.Services.Utilities.Url;
using VelbeVik.Utilities;

namespace VelbeVik.VmServices.Portfolio
{
    /// <summary>
    /// Menu actions for saved portfolio items: remove, edit, mail, open, share and copy.
    /// </summary>
    public class PortfolioMenuActionsHelper : IPortfolioMenuActionsHelper
    {
        /// <summary>
        /// Used only to ask for delete confirmation.
        /// </summary>
        private readonly IPopupManager _popupManager;
        /// <summary>
        /// Every removal, whether of a single entry or of a whole portfolio, goes through this
        /// service.
        /// </summary>
        private readonly IPortfolioService _portfolioService;
        /// <summary>
        /// Used by Edit and OpenInExternal to find the locally stored document behind a content
        /// key.
        /// </summary>
        private readonly ILocalDocumentService _localDocumentService;
        private readonly INavigator _navigator;
        private readonly IDocumentService _documentService;
        private readonly IUrlGenerator _urlGenerator;
        private readonly ISubProductService _subProductService;
        private readonly INavigationElementService _navigationElementService;
        private readonly IMailComposer _mailComposer;
        private readonly IExternalAppOpener _externalAppOpener;
        private readonly IShareService _shareService;
        /// <summary>
        /// Supplies a folder's content so that Copy can put the folder on the clipboard together
        /// with what it holds.
        /// </summary>
        private readonly IMySelectionDocumentsHelper _mySelectionDocumentsHelper;
        private readonly IClipboardService _clipboardService;
        public PortfolioMenuActionsHelper(IPopupManager popupManager,
            IPortfolioService portfolioService,
            ILocalDocumentService localDocumentService,
            INavigator navigator,
            IDocumentService documentService,
            IUrlGenerator urlGenerator,
            ISubProductService subProductService,
            INavigationElementService navigationElementService,
            IMailComposer mailComposer,
            IExternalAppOpener externalAppOpener,
            IShareService shareService,
            IMySelectionDocumentsHelper mySelectionDocumentsHelper,
            IClipboardService clipboardService)
        {
            _popupManager = popupManager;
            _portfolioService = portfolioService;
            _localDocumentService = localDocumentService;
            _navigator = navigator;
            _documentService = documentService;
            _urlGenerator = urlGenerator;
            _subProductService = subProductService;
            _navigationElementService = navigationElementService;
            _mailComposer = mailComposer;
            _externalAppOpener = externalAppOpener;
            _shareService = shareService;
            _mySelectionDocumentsHelper = mySelectionDocumentsHelper;
            _clipboardService = clipboardService;
        }

        /// <summary>
        /// Contents and containers are removed separately, so a mixed selection asks for
        /// confirmation twice.
        /// </summary>
        public async Task Remove(IEnumerable<IMySelectionFilterItem> items)
        {
            // Only PortfolioContentBO entries are kept, so a selection holding only containers
            // skips this group and its confirmation entirely.
            var portfolioContentBOs = ConvertMySelectionFilterToPortfolioContentBO(items);

            if (portfolioContentBOs != null && portfolioContentBOs.Any())
            {
                await Remove(portfolioContentBOs);
            }

            // This runs only after the content removal has finished, so for a mixed selection the
            // second confirmation appears after the first batch is gone.
            var portfolioContainers = ConvertMySelectionFilterToPortfolioContainerDto(items);

            if (portfolioContainers != null && portfolioContainers.Any())
            {
                await Remove(portfolioContainers);
            }
        }

        /// <summary>
        /// Each item is removed from its own portfolio; one failure stops the rest, since removals
        /// are awaited one by one.
        /// </summary>
        public async Task Remove(IEnumerable<PortfolioContentBO> itemsToRemove)
        {
            // If the user cancels, the method returns before any service call, so nothing in the
            // batch is touched.
            if (!await ConfirmDelete())
            {
                return;
            }

            foreach (var itemToRemove in itemsToRemove)
            {
                // Each item uses its own PortfolioGid, so one call can clear entries from several
                // portfolios.
                await _portfolioService.RemoveContentFromPortfolioAsync(itemToRemove, itemToRemove.PortfolioGid);
            }
        }

        /// <summary>
        /// This overload takes the target portfolio from the caller and ignores each item's own
        /// PortfolioGid.
        /// </summary>
        public async Task Remove(IEnumerable<PortfolioContentBO> itemsToRemove, Guid portfolioGuid)
        {
            if (!await ConfirmDelete())
            {
                return;
            }

            foreach (var itemToRemove in itemsToRemove)
            {
                await _portfolioService.RemoveContentFromPortfolioAsync(itemToRemove, portfolioGuid);
            }
        }

        public async Task Remove(IEnumerable<PortfolioContainer> itemsToRemove)
        {
            if (!await ConfirmDelete())
            {
                return;
            }

            foreach (var itemToRemove in itemsToRemove)
            {
                // A container with a portfolio id is an item inside a portfolio; one without is a
                // whole portfolio and is deleted.
                if (itemToRemove.PortfolioGid != Guid.Empty)
                {
                    // The container is turned into a content item, and the portfolio id is then
                    // read from that converted item rather than from the container.
                    PortfolioContentBO item = DocumentsHelpers.CreatePortfolioItem(itemToRemove);
                    await _portfolioService.RemoveContentFromPortfolioAsync(item, item.PortfolioGid);
                }
                else
                {
                    // The whole portfolio is removed by the container's own Gid.
                    await _portfolioService.RemovePortfolioAsync(itemToRemove.Gid);
                }
            }
        }

        /// <summary>
        /// Opens the document page for the entry, preferring the local document's Gid over the raw
        /// content key.
        /// </summary>
        public async Task Edit(PortfolioContentBO item)
        {
            // Falls back to reading the content key as a GUID, which throws if the key is not one.
            var gid = _localDocumentService.GetDocument(item.ContentKey, item.DravevioDocumentPartId)?.Gid
                ?? Guid.Parse(item.ContentKey); // The document entry was removed so we are trying to get an offline document.

            // ReSharper disable once AssignmentIsFullyDiscarded
            _ = await _navigator.ShowView(NavigationTypeKey.ShowDocumentPage, gid);
        }

        public async Task SendEmail(IEnumerable<PortfolioContentBO> items)
        {
            // Compose is called even when this list stays empty, for example when every selected
            // item is a document with no matching entry.
            var mailComposerAdapters = new List<IMailComposerAdapter>();

            foreach (var item in items)
            {
                // Documents without a matching entry are left out of the mail; other types are
                // always added.
                IMailComposerAdapter adapter = null;

                // IsDocument is checked before Type, so a document entry never reaches the
                // type-based branches.
                if (item.IsDocument)
                {
                    var correspondingDocument = _documentService.GetContentItemCorrespondingDocument(item.ContentKey, item.DravevioDocumentPartId);

                    if (correspondingDocument != null)
                    {
                        adapter = new DocumentMailAdapter(correspondingDocument, _urlGenerator);
                    }
                }
                else if (item.Type == LinkedItemType.ProductComponent)
                {
                    // The sub-product is rebuilt from the content key alone.
                    adapter = new SubProductMaiAdapter(_subProductService.Restore(item.ContentKey));
                }
                else if (item.Type == LinkedItemType.Url)
                {
                    adapter = new UrlMailComposerAdapter(item);
                }
                else
                {
                    // Every type other than ProductComponent and Url lands here, for example a
                    // folder, and is mailed as a navigation element.
                    adapter = new NavigationElementMailAdapter(_navigationElementService.GetForContentKey(item.ContentKey), _navigationElementService);
                }

                // The adapter can only be null here for a document that has no corresponding
                // entry.
                if (adapter != null)
                {
                    mailComposerAdapters.Add(adapter);
                }
            }

            await _mailComposer.Compose(mailComposerAdapters);
        }

        /// <summary>
        /// Opens a local file in an outside app, but only for documents that are both documents and
        /// available offline.
        /// </summary>
        public async Task OpenInExternal(PortfolioContentBO item)
        {
            // Only documents kept offline can be opened or shared; anything else is ignored.
            if (!item.IsDocument || !item.IsOfflineAvailable)
            {
                return;
            }

            // Falls back to the key parsed as a GUID when it is one; a miss on both leaves a null
            // document.
            var localDocumentBO = _localDocumentService.GetDocument(item.ContentKey, item.DravevioDocumentPartId);
            // For example, a key of "abc" is not a GUID, so TryParse fails and no second lookup is
            // made.
            if (localDocumentBO == null && Guid.TryParse(item.ContentKey, out var contentGuid))
            {
                localDocumentBO = _localDocumentService.GetDocumentByGuid(contentGuid);
            }

            if (localDocumentBO == null)
            {
                return;
            }

            // The file is opened from the document's stored local path.
            await _externalAppOpener.OpenFile(localDocumentBO.LocalPath);
        }

        /// <summary>
        /// This uses the same offline-document check as OpenInExternal but hands the whole item to
        /// the share service without looking up a local file.
        /// </summary>
        public async Task Share(PortfolioContentBO item)
        {
            if (!item.IsDocument || !item.IsOfflineAvailable)
            {
                return;
            }

            await _shareService.SharePortfolio(item);
        }

        /// <summary>
        /// Puts the selected items on the clipboard and refreshes the paste command.
        /// </summary>
        public Task Copy(IEnumerable<PortfolioContentBO> items, DelegateCommand pasteCommand)
        {
            // Folders are copied with their content so a paste can rebuild them; other items go as
            // they are.
            var clipboardItems = items.Select<PortfolioContentBO, object>(item =>
            {
                // Select is lazy, so GetFolderContent runs only when the clipboard content is
                // enumerated, and again on each enumeration.
                if (item.Type == LinkedItemType.Folder)
                {
                    return new FolderModel { Folder = item, FolderContent = _mySelectionDocumentsHelper.GetFolderContent(item) };
                }
                else
                {
                    return item;
                }
            });
            _clipboardService.SetClipboardContent(clipboardItems);
            // Lets the paste command enable itself now that the clipboard has content.
            pasteCommand.ChangeCanExecute();
            // All the work above is synchronous, so a completed task is returned.
            return Task.FromResult(0);
        }
        
        /// <summary>
        /// Shared by all three Remove overloads, so each one shows the same localized title,
        /// message and buttons.
        /// </summary>
        private async Task<bool> ConfirmDelete()
        {
            // Returns true only when the user presses the confirm button.
            return await _popupManager.DisplayAlert(
                 "Settings_About_Text_ColoredAppName".Localize(),
                 "Settings_ConfirmDeleteOfData_Title".Localize(),
                 "Settings_ConfirmDeleteOfData_Ok".Localize(),
                 "Settings_ConfirmDeleteOfData_Cancel".Localize());
        }

        /// <summary>
        /// Filters by runtime type and always returns a new list, which is empty when nothing
        /// matches. Null entries fail the type test and are skipped.
        /// </summary>
        public IEnumerable<PortfolioContentBO> ConvertMySelectionFilterToPortfolioContentBO(IEnumerable<IMySelectionFilterItem> items)
        {
            var result = new List<PortfolioContentBO>();

            foreach (var item in items)
            {
                if (item is PortfolioContentBO model)
                {
                    result.Add(model);
                }
            }

            return result;
        }

        /// <summary>
        /// This is the container counterpart of the method above. It is private and static because
        /// it uses no instance state.
        /// </summary>
        private static IEnumerable<PortfolioContainer> ConvertMySelectionFilterToPortfolioContainerDto(IEnumerable<IMySelectionFilterItem> items)
        {
            var result = new List<PortfolioContainer>();

            foreach (var item in items)
            {
                if (item is PortfolioContainer model)
                {
                    result.Add(model);
                }
            }

            return result;
        }
    }
}

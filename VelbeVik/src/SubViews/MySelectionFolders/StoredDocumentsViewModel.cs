/*
 * Lists documents stored on the device, leaving out imported ones, each enriched with internal and
 * updated flags from the stored document records. When a user is logged in, the hidden downloaded
 * portfolio is fetched on a background task. Entries are then appended for downloaded documents
 * that have no local copy, marked as not available offline. Every rebuild of Items ends with
 * RaiseDocumentsChanged. Remove asks for confirmation, deletes through the portfolio-aware service
 * call or one document at a time, then rebuilds. Download opens the documents manager with the
 * matching document ids preselected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DRAVEVIO.DRASALIN.CommunicationModel.Model.Portfolio;
using VelbeVik.Base.ContextMenu;
using VelbeVik.Base.GenericViewModel;
using VelbeVik.Navigator;
using VelbeVik.Services.Authentication;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.Document;
using VelbeVik.Services.Language;
using VelbeVik.Services.Mail;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Portfolio;
using VelbeVik.Services.Share;
using VelbeVik.Services.TaskManager;
using VelbeVik.Services.Utilities.Messaging;
using VelbeVik.Services.Utilities.Url;
using VelbeVik.SubViews.DocumentsManager;
using VelbeVik.SubViews.Portfolios;
using VelbeVik.Utilities.Icons;

namespace VelbeVik.SubViews.MySelectionFolders
{
    public sealed class StoredDocumentsViewModel : LocalDocumentsViewModelBase
    {
        private readonly IPortfolioService _portfolioService;
        private readonly IAuthenticationManager _authenticationManager;

        public override string NoContentLabelText { get; protected set; } = "No_Stored_Documents_Label".Localize();

        public StoredDocumentsViewModel(INavigator navigator, IIconProvider iconProvider, IMessenger messenger, ILocalDocumentService localDocumentService, IShareService shareService, IUrlGenerator urlGenerator, IMailComposer mailComposer, IPortfolioService portfolioService, IAuthenticationManager authenticationManager)
            : base(navigator, iconProvider, messenger, localDocumentService, shareService, urlGenerator, mailComposer)
        {
            _portfolioService = portfolioService;
            _authenticationManager = authenticationManager;
        }

        protected override void UpdateDocuments()
        {
            // The login state is read on each call and picks between the background path with
            // portfolio entries and the synchronous local-only path.
            if (_authenticationManager.IsUserLoggedIn)
            {
                // This path runs through TaskManager, so UpdateDocuments returns before Items is
                // replaced; the change event fires inside the task after the assignment.
                TaskManager.Run(async () =>
                {
                    var downloadedDocuments = await _portfolioService.GetHiddenPortfolioDownloaded();
                    using (var uow = UnitOfWorkFactory.Create())
                    {
                        var documentItemRepository = new DocumentItemRepository(uow);
                        // Imported documents are excluded and the remaining view items are sorted
                        // by SortOrder before any downloaded entries are added.
                        var localDocuments = LocalDocumentService.Documents().Where(document => !document.ImportedDocument)
                            .Select(CreateViewItem)
                            .ToList().OrderBy(SortOrder)
                            .ToList();

                        foreach (var localDocument in localDocuments)
                        {
                            // Every document from the local service counts as available offline;
                            // the flags are only copied when a record with the same id pair
                            // exists.
                            localDocument.IsAvailableOffline = true;
                            var documentItem = documentItemRepository.Get(localDocument.Item.DravevioDocumentId, localDocument.Item.DravevioDocumentPartId);
                            if (documentItem != null)
                            {
                                localDocument.IsInternal = documentItem.IsInternal;
                                localDocument.IsUpdated = documentItem.IsUpdated;
                            }
                        }

                        // A downloaded entry matches a local one when ContentKey equals the local
                        // document id and the part ids are equal. Example: with local (A,1) and
                        // downloaded (A,1) and (A,2), only (A,2) is considered. Appended entries
                        // follow the sorted local ones and are not sorted themselves.
                        foreach (var downloadedDocument in downloadedDocuments.Where(d => !localDocuments.Any(l => l.Item.DravevioDocumentId == d.ContentKey && l.Item.DravevioDocumentPartId == d.DravevioDocumentPartId)))
                        {
                            var dd = documentItemRepository.Get(downloadedDocument.ContentKey, downloadedDocument.DravevioDocumentPartId);
                            // Downloaded entries with no stored record are skipped, since their
                            // name, size and date come from that record.
                            if (dd != null)
                            {
                                var localDocumentBo = new LocalDocumentBO
                                {
                                    DravevioDocumentId = downloadedDocument.ContentKey,
                                    DravevioDocumentPartId = downloadedDocument.DravevioDocumentPartId,
                                    Id = downloadedDocument.Id,
                                    IsPersistent = false,
                                    Name = dd.GetDisplayName(),
                                    Size = dd.Size,
                                    ChangedDate = dd.ChangedDate.Ticks
                                };
                                var viewItem = CreateViewItem(localDocumentBo);
                                viewItem.IsInternal = dd.IsInternal;
                                viewItem.IsAvailableOffline = false;
                                localDocuments.Add(viewItem);
                            }
                        }

                        // Items is assigned while the unit of work is still open, after both loops
                        // have finished.
                        Items = localDocuments;
                    }
                    RaiseDocumentsChanged();
                });
            }
            else
            {
                // Same build as the logged-in path, but synchronous and without portfolio entries.
                var localDocuments = LocalDocumentService.Documents().Where(document => !document.ImportedDocument)
                    .Select(CreateViewItem)
                    .ToList().OrderBy(SortOrder)
                    .ToList();
                using (var uow = UnitOfWorkFactory.Create())
                {
                    var documentItemRepository = new DocumentItemRepository(uow);
                    foreach (var localDocument in localDocuments)
                    {
                        localDocument.IsAvailableOffline = true;
                        var documentItem = documentItemRepository.Get(localDocument.Item.DravevioDocumentId, localDocument.Item.DravevioDocumentPartId);
                        if (documentItem != null)
                        {
                            localDocument.IsInternal = documentItem.IsInternal;
                            localDocument.IsUpdated = documentItem.IsUpdated;
                        }
                    }
                }

                Items = localDocuments;
                RaiseDocumentsChanged();
            }
        }

        /// <summary>
        /// Remove is always offered for a single item, and is added at most once.
        /// </summary>
        protected override IEnumerable<MenuAction> SingleItemActionSelector(LocalDocumentBO item)
        {
            var actions = base.SingleItemActionSelector(item).ToList();
            if (!actions.Contains(MenuAction.Remove))
                actions.Add(MenuAction.Remove);

            return actions;
        }

        /// <summary>
        /// Download is always allowed for this list.
        /// </summary>
        protected override bool DownloadCanExecute()
        {
            return true;
        }

        /// <summary>
        /// Every selected item is looked up by its id pair and the document id of each stored
        /// document record found is passed on; items with no record are skipped.
        /// </summary>
        protected override async Task Download(IEnumerable<LocalDocumentBO> items)
        {
            using (var uow = UnitOfWorkFactory.Create())
            {
                var documentItemRepository = new DocumentItemRepository(uow);
                var documentItems = new List<DocumentItem>();
                foreach (var localDocumentBo in items)
                {
                    var documentItem = documentItemRepository.Get(localDocumentBo.DravevioDocumentId, localDocumentBo.DravevioDocumentPartId);
                    if (documentItem != null)
                        documentItems.Add(documentItem);
                }

                // The navigation is awaited inside the using block, so the unit of work stays open
                // until ShowView completes.
                await Navigator.ShowView(NavigationTypeKey.SubViewDocumentsManager,
                    new DocumentsManagerParameter
                    {
                        PreselectedDocumentIds = documentItems.Select(x => x.DocumentId)
                    }, true, true, true, false);
            }
        }

        protected override async Task Remove(IEnumerable<LocalDocumentBO> items)
        {
            // If the user declines, nothing is deleted and the list is not rebuilt.
            if (await ConfirmDelete())
            {
                if (_authenticationManager.IsUserLoggedIn)
                {
                    // When logged in, the selected items and the current downloaded portfolio go
                    // to the service in one call.
                    var downloadedDocuments = await _portfolioService.GetHiddenPortfolioDownloaded();
                    await LocalDocumentService.DeleteFromLocalAndFromDownloadedPortfolio(items.ToList(), downloadedDocuments.ToList());
                }
                else
                {
                    // Otherwise documents are deleted one after another, each awaited before the
                    // next.
                    foreach (var localDocumentBo in items)
                    {
                        await LocalDocumentService.DeleteDocument(localDocumentBo);
                    }
                }

                // The rebuild reflects the deletions; when logged in it finishes later on the
                // background task.
                UpdateDocuments();
            }
        }
    }
}

/*
 * Manages portfolios, their folders and their documents. Each operation opens a short-lived unit
 * of work and wraps it in isolated repositories for portfolio rows, content rows and client
 * settings. Write operations mark the owning portfolio as modified through its dirty flag, and
 * most of them then start the synchronization service once their unit of work is disposed. Read
 * operations convert repository rows into business objects or container lists and filter them by
 * the login state. Sales mode is kept as three client settings: one call writes them, one clears
 * them, and the sales-mode item query reads them back.
 */
using PortfolioContentDTO = DRAVEVIO.DRASALIN.CommunicationModel.Model.Portfolio.PortfolioContent;
using DRAVEVIO.DRASALIN.CommunicationModel;
using DRAVEVIO.DRASALIN.CommunicationModel.Enum;
using DRAVEVIO.DRASALIN.CommunicationModel.Model.Portfolio;
using VelbeVik.Services.Authentication;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.ClientSettings;
using VelbeVik.Services.Document;
using VelbeVik.Services.Download;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.UserProfile;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Utilities.Url;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace VelbeVik.Services.Portfolio
{
    public class PortfolioService : IPortfolioService
    {
        private readonly IDocumentService _documentService;
        private readonly IUnitOfWorkFactory _unitOfWorkFactory;
        private readonly IUserProfileService _userProfileService;
        private readonly IPortfolioConverter _portfolioConverter;
        private readonly IAuthenticationManager _authenticationManager;
        private readonly INavigationElementService _navigationElementService;
        /// <summary>
        /// Started at the end of most write operations, after the using block closes, so the data
        /// it sees is already written through the disposed unit of work.
        /// </summary>
        private readonly IPortfolioSynchronizationService _synchronizationService;
        /// <summary>
        /// Used only by GetHiddenPortfolioDownloaded, together with _urlGenerator, to locate the
        /// downloaded portfolio.
        /// </summary>
        private readonly IDownloadService _downloadService;
        private readonly IUrlGenerator _urlGenerator;

        public PortfolioService(
            IDocumentService documentService,
            IUnitOfWorkFactory unitOfWorkFactory,
            IUserProfileService userProfileService,
            IPortfolioConverter portfolioConverter,
            IAuthenticationManager authenticationManager,
            INavigationElementService navigationElementService,
            IPortfolioSynchronizationService portfolioSynchronizationService, 
            IUrlGenerator urlGenerator,
            IDownloadService downloadService)
        {
            _documentService = documentService;
            _unitOfWorkFactory = unitOfWorkFactory;
            _userProfileService = userProfileService;
            _portfolioConverter = portfolioConverter;
            _authenticationManager = authenticationManager;
            _navigationElementService = navigationElementService;
            _synchronizationService = portfolioSynchronizationService;
            _urlGenerator = urlGenerator;
            _downloadService = downloadService;
        }

        /// <summary>
        /// Returns a flat list. Each visible portfolio comes first, and when includeFolders is set
        /// its folders follow in depth-first order. For example, portfolio P holding folder A,
        /// which holds folder B, yields [P, A at depth 1, B at depth 2].
        /// </summary>
        public IReadOnlyList<PortfolioContainer> GetPortfolioContainers(bool includeFolders)
        {
            using (var uow = _unitOfWorkFactory.Create())
            {
                // Built over the same unit of work as the portfolio query, so every read in this
                // call shares one unit of work.
                var portfolioContentRepository = new PortfolioContentIsolatedRepository(uow);
                var loggedUserPortfolios = InternalGetPortfolios(uow);

                var list = new List<PortfolioContainer>();
                foreach (PortfolioMeta portfolio in loggedUserPortfolios)
                {
                    list.Add(CreatePortfolioContainer(portfolio));
                    if (includeFolders)
                    {
                        // Only folder rows are kept, so the recursion walks the folder tree and
                        // documents never become containers.
                        List<PortfolioContentDTO> allIndependentFolders = portfolioContentRepository
                            .GetPortfolioContentsByPortfolioGid(portfolio.Gid)
                            .Where(x => x.ContentType == ContentType.Folder)
                            .ToList();

                        // A null parent selects the top-level folders, which CreateFolderAsync
                        // stores with a null ParentGid. The recursion starts at depth 1 because
                        // the portfolio itself is the level above.
                        AddContentsRecursive(1, null, portfolio.Gid, portfolio.IsPredefined, list, allIndependentFolders);
                    }
                }

                return list;

            }
        }

        /// <summary>
        /// Inserts an already built content item under the given folder string as is. It does not
        /// check whether the portfolio is predefined, does not compute a sort order and does not
        /// start synchronization. It only marks the portfolio dirty through TouchPortfolio.
        /// </summary>
        public async Task AddContentToPortfolioFolderAsync(string folderGid, PortfolioContentBO content, Guid portfolioGid)
        {
            using (var uow = _unitOfWorkFactory.Create())
            {
                var repo = new PortfolioContentIsolatedRepository(uow);

                var portfolioContent = content.Map<PortfolioContentDTO>();
                portfolioContent.ParentGid = folderGid;
                // The "N" format is 32 hex digits without hyphens, the same form the other content
                // writes in this class use for portfolio gids.
                portfolioContent.PortfolioGid = portfolioGid.ToString("N");
                portfolioContent.CreateDate = DateTime.Now;
                // Creation and modification get the same instant, so a new row starts out as
                // unmodified.
                portfolioContent.ModifyDate = portfolioContent.CreateDate;

                await repo.Insert(portfolioContent);

                await TouchPortfolio(uow, portfolioGid);
            }
        }

        /// <summary>
        /// Each of these single lookups opens its own unit of work and returns the repository
        /// result unchanged, which may be null.
        /// </summary>
        public PortfolioMeta GetKeyDocuments()
        {
            using (var uow = _unitOfWorkFactory.Create())
            {
                var portfolioRepository = new PortfolioIsolatedRepository(uow);
                return portfolioRepository.GetKeyDocuments();
            }
        }

        public PortfolioMeta GetFavorites()
        {
            using (var uow = _unitOfWorkFactory.Create())
            {
                var portfolioRepository = new PortfolioIsolatedRepository(uow);
                return portfolioRepository.GetFavorites();
            }
        }

        public PortfolioMeta GetExclusiveDocuments()
        {
            using (var uow = _unitOfWorkFactory.Create())
            {
                var portfolioRepository = new PortfolioIsolatedRepository(uow);
                return portfolioRepository.GetExclusiveDocuments();
            }
        }

        /// <summary>
        /// Returns the content rows of the downloaded portfolio only when a user is logged in and
        /// the repository finds that portfolio. In every other case it returns an empty list.
        /// </summary>
        public async Task<IEnumerable<PortfolioContentDTO>> GetHiddenPortfolioDownloaded()
        {
            using (var uow = _unitOfWorkFactory.Create())
            {
                var repository = new PortfolioIsolatedRepository(uow);
                var portfolioContentRepository = new PortfolioContentIsolatedRepository(uow);

                if (_authenticationManager.IsUserLoggedIn)
                {
                    // The repository is given the portfolios URL and the download service to
                    // locate the downloaded portfolio.
                    var downloaded = await repository.GetDownloaded(_urlGenerator.GetPortfoliosGetUrl(), _downloadService);
                    if (downloaded != null)
                    {
                        return portfolioContentRepository.GetPortfolioContentsByPortfolioGid(downloaded.Gid);
                    }
                }
            }
            return new List<PortfolioContentDTO>();
        }

        /// <summary>
        /// With useBackUp set, the query runs against the unit of work from CreateForUpdateCopy
        /// instead of the regular one.
        /// </summary>
        public async Task<PortfolioMeta> GetFavoritesDocumentationSection(bool useBackUp = false)
        {
            using (var uow = useBackUp ? _unitOfWorkFactory.CreateForUpdateCopy() : _unitOfWorkFactory.Create())
            {
                var portfolioRepository = new PortfolioIsolatedRepository(uow);
                return await portfolioRepository.GetFavoritesDocumentationSection();
            }
        }

        public PortfolioMeta GetPortfolioByGid(Guid portfolioGid)
        {
            using (var uow = _unitOfWorkFactory.Create())
            {
                var portfolioRepository = new PortfolioIsolatedRepository(uow);
                return portfolioRepository.GetByGuid(portfolioGid);
            }
        }

        /// <summary>
        /// A null portfolio gives an empty list instead of an exception, which is what
        /// GetAllPredefinedContents and GetExclusivesDocumentsForCurrentUser rely on when they pass
        /// repository results straight in.
        /// </summary>
        public IList<PortfolioContentBO> GetPortfolioItems(PortfolioMeta portfolio)
        {
            if (portfolio == null)
            {
                return new List<PortfolioContentBO>();
            }
            return GetPortfolioItems(portfolio.Gid, portfolio.IsPredefined);
        }

        public IList<PortfolioContentBO> GetExclusiveDocumentsVisibleInFavoritesForNonLogged()
        {
            using (var unitOfWork = _unitOfWorkFactory.Create())
            {
                var portfolioContentRepository = new PortfolioContentIsolatedRepository(unitOfWork);
                var communicationPortfolioItems =
                    portfolioContentRepository.GetExclusiveDocumentsVisibleInFavoritesForNonLogged();
                // The converter is always told the items are predefined here.
                return _portfolioConverter.ConvertPortfolioDTOsToBOs(communicationPortfolioItems, true);
            }
        }

        public void SetDownloadedToHidden()
        {
            using (var uow = _unitOfWorkFactory.Create())
            {
                var portfolioRepository = new PortfolioIsolatedRepository(uow);
                portfolioRepository.SetDownloadedToHidden();
            }
        }

        /// <summary>
        /// Builds a new portfolio that is not predefined, has version 1 and is marked modified so
        /// synchronization picks it up. The user id comes from client settings and may be null.
        /// Returns the gid generated here.
        /// </summary>
        public async Task<Guid> CreatePortfolioAsync(string name, string headline)
        {
            var gid = Guid.NewGuid();
            var now = DateTime.Now;
            var portfolio = new PortfolioMeta
            {
                Name = name,
                Headline = headline,
                CreateDate = now,
                ModifyDate = now,
                UserId = GetUserId(),
                Gid = gid,
                DirtyFlag = (int)DirtyFlag.Modified,
                IsPredefined = false,
                VersionNumber = 1
            };

            // GetUserId in the initializer has already opened and disposed its own unit of work
            // before this one is created.
            using (var uow = _unitOfWorkFactory.Create())
            {
                var repository = new PortfolioIsolatedRepository(uow);
                await repository.Insert(portfolio);
            }

            _synchronizationService.StartSynchronization();
            return gid;
        }

        /// <summary>
        /// Reads the portfolio user id client setting. It returns null when the setting is missing
        /// or its value is not an integer: "42" gives 42, "abc" or a missing row gives null.
        /// </summary>
        private int? GetUserId()
        {
            int? userId = null;
            using (var uow = _unitOfWorkFactory.Create())
            {
                var settingsRepository = new ClientSettingsRepository(uow);
                if (int.TryParse(settingsRepository.Get(ClientSettingType.PortfolioUserId)?.Value, out var id))
                {
                    userId = id;
                }
            }
            return userId;
        }

        /// <summary>
        /// Soft delete: the row is kept, with IsDeleted set and the dirty flag set so the deletion
        /// can be synchronized. For an unknown gid the method returns early and starts no
        /// synchronization.
        /// </summary>
        public async Task RemovePortfolioAsync(Guid portfolioId)
        {
            using (var uow = _unitOfWorkFactory.Create())
            {
                var repository = new PortfolioIsolatedRepository(uow);
                var portfolio = repository.GetByGuid(portfolioId);
                if (portfolio == null)
                {
                    return;
                }
                portfolio.IsDeleted = true;
                portfolio.DirtyFlag = (int)DirtyFlag.Modified;
                portfolio.ModifyDate = DateTime.Now;
                await repository.Update(portfolio);
            }

            _synchronizationService.StartSynchronization();
        }

        /// <summary>
        /// Replaces name and headline, bumps ModifyDate and marks the portfolio modified in one
        /// update, then starts synchronization.
        /// </summary>
        public async Task EditPortfolioAsync(Guid portfolio, string title, string headline)
        {
            using (var uow = _unitOfWorkFactory.Create())
            {
                var repository = new PortfolioIsolatedRepository(uow);
                var portfolioMeta = repository.GetByGuid(portfolio);
                portfolioMeta.Name = title;
                portfolioMeta.Headline = headline;
                portfolioMeta.ModifyDate = DateTime.Now;
                portfolioMeta.DirtyFlag = (int)DirtyFlag.Modified;
                await repository.Update(portfolioMeta);
            }

            _synchronizationService.StartSynchronization();
        }

        /// <summary>
        /// Does nothing when the portfolio is missing or predefined, or when content is null, and
        /// in that case starts no synchronization. A parentId of Guid.Empty (the default) means the
        /// top level of the portfolio.
        /// </summary>
        public async Task AddContentToPortfolioAsync(PortfolioContentBO content, Guid portfolioId, Guid parentId = default)
        {
            using (var uow = _unitOfWorkFactory.Create())
            {
                var repository = new PortfolioContentIsolatedRepository(uow);
                var portfolioRepository = new PortfolioIsolatedRepository(uow);

                var portfolio = portfolioRepository.GetByGuid(portfolioId);

                if (portfolio == null || portfolio.IsPredefined || content == null)
                {
                    return;
                }

                // These assignments mutate the caller's object before mapping, so the mapped row
                // carries them and the caller sees the new sort order, portfolio gid and create
                // date. Sort order is the next maximum among the siblings under parentId, which
                // puts the item last.
                content.SortOrder = repository.GetNextMaxSortOrderInPortfolio(portfolioId, parentId);
                content.PortfolioGid = portfolioId;
                content.CreateDate = DateTime.Now;

                var portfolioContent = content.Map<PortfolioContentDTO>();
                // A user-created item overrides whatever content type the mapping produced.
                if (content.IsUserCreated)
                {
                    portfolioContent.ContentType = ContentType.UserCreated;
                }

                await repository.Insert(portfolioContent);

                // Marks the portfolio as TouchPortfolio does, but reuses the already loaded row.
                portfolio.ModifyDate = DateTime.Now;
                portfolio.DirtyFlag = (int)DirtyFlag.Modified;

                await portfolioRepository.Update(portfolio);
            }

            _synchronizationService.StartSynchronization();
        }

        /// <summary>
        /// A folder's descendants are deleted first, and then the item itself. The item is found by
        /// its database id when one is present; otherwise by portfolio gid and content key, the
        /// only identity an item without an id has.
        /// </summary>
        public async Task RemoveContentFromPortfolioAsync(PortfolioContentBO content, Guid portfolioGid)
        {
            using (var uow = _unitOfWorkFactory.Create())
            {
                var portfolioRepository = new PortfolioContentIsolatedRepository(uow);

                if (content.ContentType == ContentType.Folder)
                {
                    // Runs before the folder row is removed, so the folder's key is still present
                    // when its contents are looked up.
                    await portfolioRepository.DeleteFolderContentsRecursive(content.ContentKey, portfolioGid);
                }

                if (content.Id != null)
                {
                    await portfolioRepository.DeletePortfolioContentById(content.Id.Value);
                }
                else
                {
                    await portfolioRepository.DeletePortfolioContentByGid(portfolioGid, content.ContentKey);
                }

                await TouchPortfolio(uow, portfolioGid);
            }

            _synchronizationService.StartSynchronization();
        }

        public async Task MovePortfolioContentAsync(Guid portfolioId, int movedContentId, int newSortOrder)
        {
            using (var uow = _unitOfWorkFactory.Create())
            {
                var repository = new PortfolioContentIsolatedRepository(uow);

                await repository.MovePortfolioContent(portfolioId, movedContentId, newSortOrder);

                // Passing false marks the portfolio dirty but keeps ModifyDate, so a reorder alone
                // does not count as a content modification.
                await TouchPortfolio(uow, portfolioId, false);
            }

            _synchronizationService.StartSynchronization();
        }

        /// <summary>
        /// Only items whose linked type is None are resolved, by content key through the navigation
        /// service. Every other type throws ArgumentOutOfRangeException.
        /// </summary>
        public object GetNavigationItem(PortfolioContentBO portfolioItem)
        {
            if (portfolioItem.Type == LinkedItemType.None)
            {
                return _navigationElementService.GetForContentKey(portfolioItem.ContentKey, false, false);

            }
            throw new ArgumentOutOfRangeException();
        }

        /// <summary>
        /// Writes the selected portfolio, the selected folder and the presentation mode.
        /// InsertOrReplace makes repeated calls overwrite the previous selection instead of adding
        /// rows. Both gids are stored in "N" format, which Guid.TryParse accepts when they are read
        /// back.
        /// </summary>
        public async Task SetSalesModeForPortfolioAsync(Guid portfolioGid, Guid currentFolderGid)
        {
            using (var uow = _unitOfWorkFactory.Create())
            {
                var repo = new ClientSettingsRepository(uow);

                await repo.InsertOrReplace(new ClientSetting
                {
                    Id = ClientSettingType.SelectedPortfolio,
                    Value = portfolioGid.ToString("N")
                });

                await repo.InsertOrReplace(new ClientSetting
                {
                    Id = ClientSettingType.SelectedPortfolioFolder,
                    Value = currentFolderGid.ToString("N")
                });

                await repo.InsertOrReplace(new ClientSetting
                {
                    Id = ClientSettingType.PresentationMode,
                    Value = "Sales"
                });
            }
        }

        /// <summary>
        /// Removes the same three settings that SetSalesModeForPortfolioAsync writes. Settings that
        /// are already absent are skipped, so a second call has nothing to do.
        /// </summary>
        public async Task CleanDataConnectedWithSalesMode()
        {
            using (var uow = _unitOfWorkFactory.Create())
            {
                var repo = new ClientSettingsRepository(uow);

                await DeleteElementFromDatabase(repo, ClientSettingType.SelectedPortfolio);
                await DeleteElementFromDatabase(repo, ClientSettingType.SelectedPortfolioFolder);
                await DeleteElementFromDatabase(repo, ClientSettingType.PresentationMode);
            }
        }

        /// <summary>
        /// Get returns null for a missing setting, and only an existing row is passed to Delete.
        /// </summary>
        private static async Task DeleteElementFromDatabase(IClientSettingsRepository repository, ClientSettingType type)
        {
            var item = repository.Get(type);

            if (item != null)
            {
                await repository.Delete(item);
            }
        }

        /// <summary>
        /// Returns the items of the selected folder in the selected portfolio, with every subfolder
        /// replaced by its own contents. It returns an empty list when no portfolio is selected or
        /// the stored folder value is missing or not a gid.
        /// </summary>
        public IList<PortfolioContentBO> GetPortfolioItemsForSalesMode(bool includeDocuments)
        {
            var selectedPortfolio = GetSelectedPortfolio();

            if (selectedPortfolio == null)
            {
                return new List<PortfolioContentBO>(0);
            }

            if (!TryGetSelectedFolderGid(out var parentGuid))
            {
                return new List<PortfolioContentBO>(0);
            }

            // Keeps folders and other non-document items, drops documents that are not available
            // offline, and drops exclusive items. Sorting happens before grouping, and each lookup
            // group keeps that order.
            ILookup<Guid, PortfolioContentBO> folderGroups = 
                GetPortfolioItems(selectedPortfolio)
                    .Where(e => (@e.IsDocument == false || e.IsOfflineAvailable) && e.Type != LinkedItemType.Exclusive)
                    .OrderBy(portfolio => portfolio.SortOrder)
                    .ToList()
                    .ToLookup(portfolio => portfolio.ParentGuid);

            // The seed is the direct children of the selected folder. A parent of Guid.Empty
            // selects the top-level items.
            var seedContents = folderGroups[parentGuid].ToList();

            // Replaces folders in the seed with their children, recursively. For example, seed [X
            // sort 1, folder F sort 2, Y sort 3], where F holds a and b, becomes [X, Y, a sort 2,
            // b sort 2].
            AddChildFolderPortfolios(seedContents, folderGroups, parentGuid);

            // OrderBy is stable, so the example ends as X, a, b, Y: the flattened children sit
            // where their folder was and keep their own order.
            return seedContents.OrderBy(x => x.SortOrder).ToList();
        }

        /// <summary>
        /// Returns null when no valid portfolio gid is stored. Otherwise it returns the repository
        /// lookup, which may still be null for a gid that no longer exists.
        /// </summary>
        public PortfolioMeta GetSelectedPortfolio()
        {
            if (!TryGetSelectedPortfolioGuid(out var portfolioGid))
            {
                return null;
            }

            return GetPortfolioByGid(portfolioGid);
        }

        /// <summary>
        /// Removes all user data: the contents of every non-predefined portfolio, the contents of
        /// favorites, and the non-predefined portfolio rows. The favorites row itself is kept but
        /// reset to version 0, no user and a fresh gid. No synchronization is started.
        /// </summary>
        public async Task DeleteUserPortfoliosAsync()
        {
            using (var uow = _unitOfWorkFactory.Create())
            {
                var repo = new PortfolioIsolatedRepository(uow);
                var contentsRepo = new PortfolioContentIsolatedRepository(uow);

                var portfolios = repo.GetPortfolios().Where(e => !e.IsPredefined).ToList();
                // Favorites are loaded before any deletion so their current gid is known.
                PortfolioMeta favorites = repo.GetFavorites();

                foreach (var portfolio in portfolios)
                {
                    await contentsRepo.DeletePortfolioContents(portfolio.Gid);
                }

                // The favorites contents are deleted under the old gid before the gid is replaced
                // further down. Reversing the order would point the delete at the new gid.
                await contentsRepo.DeletePortfolioContents(favorites.Gid);
                await repo.DeleteAllNonPredefined();

                favorites.VersionNumber = 0;
                favorites.UserId = null;
                favorites.Gid = Guid.NewGuid();
                favorites.ModifyDate = DateTime.Now;
                await repo.Update(favorites);
            }
        }

        /// <summary>
        /// Clears the user id on every non-predefined portfolio and on favorites, then saves them
        /// all in one UpdateAll call. Contents, dirty flags and gids are left as they are.
        /// </summary>
        public async Task DetachPortfoliosFromUserAsync()
        {
            using (var uow = _unitOfWorkFactory.Create())
            {
                var repo = new PortfolioIsolatedRepository(uow);

                var portfolios = repo.GetPortfolios().Where(e => !e.IsPredefined).ToList();
                PortfolioMeta favorites = repo.GetFavorites();

                portfolios.Add(favorites);

                foreach (var portfolio in portfolios)
                {
                    portfolio.UserId = null;
                    portfolio.ModifyDate = DateTime.Now;
                }

                await repo.UpdateAll(portfolios);
            }
        }

        /// <summary>
        /// True when any non-predefined portfolio or the favorites portfolio still has a user id.
        /// </summary>
        public bool AnyPortfoliosAttachedToUser()
        {
            using (var uow = _unitOfWorkFactory.Create())
            {
                var repo = new PortfolioIsolatedRepository(uow);

                if (repo.GetPortfolios().Any(e => !e.IsPredefined && e.UserId != null))
                {
                    return true;
                }

                return repo.GetFavorites().UserId != null;
            }
        }

        /// <summary>
        /// Gathers the predefined portfolios, favorites, and key documents when asked, and flattens
        /// their items into one list. Exclusive documents for the current user are appended when
        /// asked. GetFavorites, GetKeyDocuments and each GetPortfolioItems call open their own
        /// units of work.
        /// </summary>
        public IReadOnlyList<PortfolioContentBO> GetAllPredefinedContents(
            bool includeExclusivesAndKeyDocuments)
        {
            var favorites = GetFavorites();
            List<PortfolioMeta> result;
            using (var uow = _unitOfWorkFactory.Create())
            {
                var portfolioRepo = new PortfolioIsolatedRepository(uow);
                result = portfolioRepo.GetPredefinedPortfolios().ToList();
            }

            if (favorites != null)
            {
                result.Add(favorites);
            }

            if (includeExclusivesAndKeyDocuments)
            {
                var keyDocuments = GetKeyDocuments();
                if (keyDocuments != null)
                {
                    result.Add(keyDocuments);
                }
            }

            // The filter runs after favorites and key documents are added, so internal-access ones
            // are dropped for anonymous users as well.
            if (_authenticationManager.IsUserLoggedIn == false)
            {
                result = result.Where(x => x.AccessLevelIsInternal == false).ToList();
            }

            // Resolves to the GetPortfolioItems overload taking a PortfolioMeta, and returns the
            // items of all depths of each portfolio.
            var contents = result.SelectMany(GetPortfolioItems).ToList();

            if (includeExclusivesAndKeyDocuments)
            {
                // Added after the access filter, so that filter does not apply to exclusives. They
                // are empty anyway when no user is logged in.
                IEnumerable<PortfolioContentBO> exclusivesForCurrentUser = GetExclusivesDocumentsForCurrentUser();
                contents.AddRange(exclusivesForCurrentUser);
            }

            return contents;
        }

        /// <summary>
        /// Loads a folder row and maps it. Name comes from FolderName. A null or unparsable
        /// ParentGid becomes Guid.Empty, meaning the top level. IsPredefined is looked up from the
        /// owning portfolio only when its gid is not empty.
        /// </summary>
        public PortfolioContentBO GetFolder(Guid folderGuid)
        {
            using (var uow = _unitOfWorkFactory.Create())
            {
                var foldersRepository = new PortfolioContentIsolatedRepository(uow);
                var portfolioContent = foldersRepository.GetFolder(folderGuid);
                var portfolioContentBO = portfolioContent.Map<PortfolioContentBO>();
                portfolioContentBO.Name = portfolioContent.FolderName;
                portfolioContentBO.ParentGuid = Guid.TryParse(portfolioContent.ParentGid, out var parentId) ? parentId : Guid.Empty;
                // GetPortfolioByGid opens a second unit of work while this one is still open.
                portfolioContentBO.IsPredefined = portfolioContentBO.PortfolioGid != Guid.Empty && GetPortfolioByGid(portfolioContentBO.PortfolioGid).IsPredefined;
                return portfolioContentBO;
            }
        }

        /// <summary>
        /// Rejects anything that is not a folder with ArgumentException. It returns only the direct
        /// children found by the folder's content key, and passes the folder's predefined flag on
        /// to the converter.
        /// </summary>
        public IList<PortfolioContentBO> GetFolderSubItems(PortfolioContentBO folder)
        {
            if (folder.ContentType != ContentType.Folder)
                throw new ArgumentException(nameof(folder));

            using (var unitOfWork = _unitOfWorkFactory.Create())
            {
                var portfolioContentRepository = new PortfolioContentIsolatedRepository(unitOfWork);
                var communicationPortfolioItems =
                    portfolioContentRepository.GetPortfolioContentsByFolderGid(folder.ContentKey);
                return _portfolioConverter.ConvertPortfolioDTOsToBOs(communicationPortfolioItems, folder.IsPredefined);
            }
        }

        /// <summary>
        /// Creates a folder whose content key is a new gid in "N" format and which sorts after its
        /// siblings. A parent of Guid.Empty is stored as null, which is the top-level marker
        /// AddContentsRecursive looks for. Returns the new folder gid.
        /// </summary>
        public async Task<Guid> CreateFolderAsync(string folderName, Guid parentFolderGid, Guid portfolioGid)
        {
            var folderGuid = Guid.NewGuid();

            using (var uow = _unitOfWorkFactory.Create())
            {
                var portfolioContentRepository = new PortfolioContentIsolatedRepository(uow);

                var sortOrder = portfolioContentRepository.GetNextMaxSortOrderInPortfolio(portfolioGid, parentFolderGid);
                var parentGid = parentFolderGid == Guid.Empty ? null : parentFolderGid.ToString("N");

                var folder = new PortfolioContentDTO
                {
                    CreateDate = DateTime.Now,
                    FolderName = folderName,
                    ContentType = ContentType.Folder,
                    LinkedItemType = LinkedItemType.PortfolioFolder,
                    ContentKey = folderGuid.ToString("N"),
                    ParentGid = parentGid,
                    SortOrder = sortOrder,
                    PortfolioGid = portfolioGid.ToString("N")
                };

                await portfolioContentRepository.Insert(folder);

                await TouchPortfolio(uow, portfolioGid);
            }
            _synchronizationService.StartSynchronization();
            return folderGuid;
        }


        /// <summary>
        /// Renames the folder, then marks its owning portfolio modified, using the portfolio gid
        /// string stored on the folder row.
        /// </summary>
        public async Task EditFolderAsync(Guid folderGid, string newName)
        {
            using (var uow = _unitOfWorkFactory.Create())
            {
                var portfolioContentRepository = new PortfolioContentIsolatedRepository(uow);

                var folder = portfolioContentRepository.GetFolder(folderGid);
                folder.FolderName = newName;
                folder.ModifyDate = DateTime.Now;

                await portfolioContentRepository.Update(folder);

                var portfolioGid = Guid.Parse(folder.PortfolioGid);

                await TouchPortfolio(uow, portfolioGid);
            }

            _synchronizationService.StartSynchronization();
        }

        /// <summary>
        /// Reorders an item inside the folder identified by its content key. As with
        /// MovePortfolioContentAsync, the portfolio is marked dirty without a ModifyDate change.
        /// </summary>
        public async Task MoveFolderContentAsync(
            PortfolioContentBO folder, int contentId, int newSortOrder)
        {
            if (folder.ContentType != ContentType.Folder)
                throw new ArgumentException(nameof(folder));

            using (var uow = _unitOfWorkFactory.Create())
            {
                var repo = new PortfolioContentIsolatedRepository(uow);

                await repo.MoveFolderContent(folder.ContentKey, contentId, newSortOrder);

                await TouchPortfolio(uow, folder.PortfolioGid, false);
            }

            _synchronizationService.StartSynchronization();
        }

        /// <summary>
        /// Returns every content row of the portfolio, at all folder depths, converted to business
        /// objects.
        /// </summary>
        public IList<PortfolioContentBO> GetPortfolioItems(Guid portfolioGid, bool isPredefined)
        {
            using (var unitOfWork = _unitOfWorkFactory.Create())
            {
                var portfolioContentRepository = new PortfolioContentIsolatedRepository(unitOfWork);
                var communicationPortfolioItems =
                    portfolioContentRepository.GetPortfolioContentsByPortfolioGid(portfolioGid);
                return _portfolioConverter.ConvertPortfolioDTOsToBOs(communicationPortfolioItems, isPredefined);
            }
        }

        /// <summary>
        /// Turns the items of that portfolio into document entries. A top-level item with a
        /// matching document becomes that document; other folders become folder entries. Every
        /// other item is left out. Folder entries come first, then documents, each group in item
        /// order.
        /// </summary>
        public IList<DocumentItem> GetLorviRioDocuments()
        {
            var portfolioItems = GetLorviRioPortfolioItems();
            var portfolioFoldersDocuments = new List<DocumentItem>();
            var portfolioDocuments = new List<DocumentItem>();
            foreach (var portfolioItem in portfolioItems)
            {
                var correspondingDocument = _documentService.GetContentItemCorrespondingDocument(
                    portfolioItem.ContentKey, portfolioItem.DravevioDocumentPartId, false);
                if (correspondingDocument != null && portfolioItem.ParentGuid == Guid.Empty)
                {
                    portfolioDocuments.Add(correspondingDocument);
                }
                else if (portfolioItem.IsFolder)
                {
                    // Folder entries carry the folder gid parsed from the content key, so a key
                    // that is not a gid throws FormatException here.
                    portfolioFoldersDocuments.Add(new DocumentItem
                    {
                        Title = portfolioItem.Name,
                        DocumentKind = "Folder",
                        FolderGuid = Guid.Parse(portfolioItem.ContentKey),
                        ParentGuid = portfolioItem.ParentGuid,
                        PortfolioGuid = portfolioItem.PortfolioGid
                    });
                }
            }

            portfolioFoldersDocuments.AddRange(portfolioDocuments);

            return portfolioFoldersDocuments;
        }

        /// <summary>
        /// Pre-order depth-first walk: each folder is added and then its whole subtree, before its
        /// next sibling. Incrementing depth before the recursive call and decrementing it after
        /// keeps siblings at the same depth. For example, A with child B and sibling C gives A at
        /// 1, B at 2, C at 1.
        /// </summary>
        private void AddContentsRecursive(int depth, string parentGid, Guid portfolioGuid, bool predefined, ICollection<PortfolioContainer> list, IEnumerable<PortfolioContentDTO> contents)
        {
            foreach (var detail in contents.ToList().Where(x => x.ParentGid == parentGid).ToList())
            {
                list.Add(CreatePortfolioContainer(detail, depth, predefined, portfolioGuid));

                depth++;
                AddContentsRecursive(depth, detail.ContentKey, portfolioGuid, predefined, list, contents);
                depth--;
            }
        }


        /// <summary>
        /// Container for a portfolio itself. No depth is set, which leaves the level above the
        /// folders at the default.
        /// </summary>
        private PortfolioContainer CreatePortfolioContainer(PortfolioMeta portfolio)
        {
            return new PortfolioContainer
            {
                Gid = portfolio.Gid,
                CreateDate = portfolio.CreateDate,
                ModifyDate = portfolio.ModifyDate,
                IsPredefined = portfolio.IsPredefined,
                IsInternal = portfolio.AccessLevelIsInternal,
                Headline = portfolio.Headline,
                Name = portfolio.Name,
                Type = PortfolioContainerType.Portfolio,
                LinkedItemType = LinkedItemType.PortfolioFolder
            };
        }

        /// <summary>
        /// Container for a folder. Its Gid is parsed from the content key, and it takes the owning
        /// portfolio's gid and predefined flag from the caller.
        /// </summary>
        private PortfolioContainer CreatePortfolioContainer(PortfolioContentDTO portfolioContent, int depth, bool predefined, Guid portfolioGuid)
        {
            return new PortfolioContainer
            {
                Gid = Guid.Parse(portfolioContent.ContentKey),
                CreateDate = portfolioContent.CreateDate,
                ModifyDate = portfolioContent.ModifyDate,
                PortfolioGid = portfolioGuid,
                IsPredefined = predefined,
                Name = portfolioContent.FolderName,
                Type = PortfolioContainerType.Folder,
                Depth = depth
            };
        }

        /// <summary>
        /// Users who are not internal never see portfolios that are internal, have internal access
        /// level or are hidden. Internal users see everything the repository returns.
        /// </summary>
        private IEnumerable<PortfolioMeta> InternalGetPortfolios(IUnitOfWork uow)
        {
            var portfolioRepository = new PortfolioIsolatedRepository(uow);
            var portfolios = portfolioRepository.GetPortfolios();
            if (_authenticationManager.IsInternalUserLoggedIn == false)
            {
                portfolios = portfolios.Where(e => !e.IsInternal && !e.AccessLevelIsInternal && !e.IsHidden).ToList();
            }
            return portfolios;
        }

        /// <summary>
        /// Empty when no user is logged in or there is no exclusive portfolio. Top-level documents
        /// are always included. For each relationship key on the current profile, the first folder
        /// whose name equals that key adds every document beneath it at any depth.
        /// </summary>
        private IEnumerable<PortfolioContentBO> GetExclusivesDocumentsForCurrentUser()
        {
            var exclusives = new List<PortfolioContentBO>();
            if (_authenticationManager.IsUserLoggedIn == false)
            {
                return exclusives;
            }

            var exclusiveDocuments = GetExclusiveDocuments();
            if (exclusiveDocuments == null)
            {
                return exclusives;
            }

            var allExclusivePortfolioContentBos = GetPortfolioItems(exclusiveDocuments).ToList();
            // With no profile, or no selected keys, only the top-level documents are returned.
            List<string> selectedRelationshipKeys = _userProfileService.GetCurrentProfile()?.SelectedRelationshipKeys;
            var documentsKeys = allExclusivePortfolioContentBos.Where(i=>i.ContentType != ContentType.Folder && i.ParentGuid == Guid.Empty).Select(c => c.ContentKey).ToList();
            if (selectedRelationshipKeys != null)
            {
                foreach (var relationshipKey in selectedRelationshipKeys)
                {
                    // Matches the folder name to the key with ordinal string equality. Keys with
                    // no matching folder are skipped.
                    var folderByRelationshipKey = allExclusivePortfolioContentBos.FirstOrDefault(i => i.IsFolder && i.Name == relationshipKey);
                    if(folderByRelationshipKey == null)
                    {
                        continue;
                    }
                    // Each folder level fetched by the recursion opens its own unit of work
                    // through GetFolderSubItems.
                    var fromFolderRecursive = GetContentFromFoldersRecursive(folderByRelationshipKey);
                    documentsKeys.AddRange(fromFolderRecursive.Select(i=>i.ContentKey).ToArray());
                }
            }

            documentsKeys = documentsKeys.ToList();
            foreach (var contentKey in documentsKeys)
            {
                // Maps each key back to the first item with that key in the full exclusive list.
                var content = allExclusivePortfolioContentBos.FirstOrDefault(i => i.ContentKey == contentKey);
                exclusives.Add(content);
            }

            return exclusives;
        }

        /// <summary>
        /// Marks the portfolio modified, and bumps ModifyDate unless told not to, within the
        /// caller's unit of work. A portfolio that is not found is ignored.
        /// </summary>
        private static async Task TouchPortfolio(IUnitOfWork uow, Guid portfolioId, bool setModifyDate = true)
        {
            var repository = new PortfolioIsolatedRepository(uow);
            var portfolio = repository.GetByGuid(portfolioId);
            if (portfolio != null)
            {
                portfolio.DirtyFlag = (int)DirtyFlag.Modified;
                if (setModifyDate)
                {
                    portfolio.ModifyDate = DateTime.Now;
                }
                await repository.Update(portfolio);
            }
        }

        /// <summary>
        /// Iterates over a snapshot of the folders directly under parentGuid, so the removes and
        /// appends below do not disturb the loop. Each folder is replaced by its children, which
        /// take over its sort order, and the recursion then handles folders among those children.
        /// </summary>
        private void AddChildFolderPortfolios(List<PortfolioContentBO> seedContents, ILookup<Guid, PortfolioContentBO> folderGroups, Guid parentGuid)
        {
            foreach (var content in seedContents.Where(content => content.ContentType == ContentType.Folder && content.ParentGuid == parentGuid).ToList())
            {
                seedContents.Remove(content);
                var contentGuid = Guid.Parse(content.ContentKey);
                var childElements = folderGroups[contentGuid].ToList();

                foreach (var element in childElements)
                {
                    element.SortOrder = content.SortOrder;
                }

                seedContents.AddRange(childElements);
                AddChildFolderPortfolios(seedContents, folderGroups, contentGuid);
            }
        }

        /// <summary>
        /// Reads the selected folder gid from client settings, looked up by a numeric key turned
        /// into a string. Returns false, with gid left as Guid.Empty, when the setting is missing
        /// or is not a gid.
        /// </summary>
        private bool TryGetSelectedFolderGid(out Guid gid)
        {
            var result = false;
            using (var uow = _unitOfWorkFactory.Create())
            {
                result = Guid.TryParse(new ClientSettingsRepository(uow).GetByKey<string>(43.ToString())?.Value, out gid);
            }
            return result;
        }

        /// <summary>
        /// Same lookup pattern for the selected portfolio gid, under its own numeric key.
        /// </summary>
        private bool TryGetSelectedPortfolioGuid(out Guid gid)
        {
            var result = false;
            using (var uow = _unitOfWorkFactory.Create())
            {
                result = Guid.TryParse(new ClientSettingsRepository(uow).GetByKey<string>(22.ToString())?.Value, out gid);
            }
            return result;
        }

        /// <summary>
        /// Depth-first collection of all non-folder items beneath the folder. Folders themselves
        /// never appear in the result.
        /// </summary>
        private IEnumerable<PortfolioContentBO> GetContentFromFoldersRecursive(PortfolioContentBO folder)
        {
            var result = new List<PortfolioContentBO>();
            var subFolders = GetFolderSubItems(folder);
            foreach (var subContent in subFolders)
            {
                if (subContent.IsFolder)
                {
                    result.AddRange(GetContentFromFoldersRecursive(subContent));
                }
                else
                {
                    result.Add(subContent);
                }
            }
            return result;
        }

        public PortfolioMeta GetLorviRioPortfolio()
        {
            using (var uow = _unitOfWorkFactory.Create())
            {
                var portfolioRepository = new PortfolioIsolatedRepository(uow);
                return portfolioRepository.GetLorviRioPortfolio();
            }
        }

        /// <summary>
        /// Empty when that portfolio does not exist; otherwise all of its items at every depth.
        /// </summary>
        private IEnumerable<PortfolioContentBO> GetLorviRioPortfolioItems()
        {
            var portfolio = GetLorviRioPortfolio();
            if (portfolio == null)
            {
                IList<PortfolioContentBO> emptyList = new List<PortfolioContentBO>();
                return emptyList;
            }
            return GetPortfolioItems(portfolio.Gid, portfolio.IsPredefined);
        }
    }
}

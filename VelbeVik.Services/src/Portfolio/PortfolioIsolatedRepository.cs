/*
 * Stores and reads portfolio records in a local SQLite table, converting between the stored
 * Portfolio entity and the PortfolioMeta type handed to callers. Most reads build raw SQL against
 * the table name from TableInfoRetriever, and filter on the fixed names KeyDocuments, Favorites,
 * ExclusiveDocuments and LorviRio. The hidden Downloaded and FavoritesDocumentationSection
 * portfolios are created on demand: the getter queries first and, when nothing is found, builds a
 * record with a helper and passes it to Insert. Both helpers take the user id from the
 * PortfolioUserId client setting, and Downloaded also depends on a list of predefined portfolios
 * fetched through IDownloadService.
 */
using DRAVEVIO.DRASALIN.CommunicationModel.Model.Portfolio;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelbeVik.Services.Base.Repository;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.ClientSettings;
using VelbeVik.Services.ContentItem;
using VelbeVik.Services.Download;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Utilities.DataAccess;
using SQLite;

namespace VelbeVik.Services.Portfolio
{
    /// <summary>
    /// The generic arguments pair the stored entity Portfolio with PortfolioMeta, the type every
    /// public query here returns.
    /// </summary>
    public class PortfolioIsolatedRepository : IsolatedRepository<Services.Portfolio.Portfolio, PortfolioMeta>
    {
        /// <summary>
        /// Quoted name for predefined KeyDocuments Portfolio
        /// </summary>
        private const string KeyDocumentsString = "'KeyDocuments'";

        /// <summary>
        /// Quoted name for predefined Favorites Portfolio
        /// </summary>
        private const string FavoritesString = "'Favorites'";

        /// <summary>
        /// Quoted name for predefined ExclusiveDocuments Portfolio
        /// </summary>
        private const string ExclusiveDocumentsString = "'ExclusiveDocuments'";
        
        /// <summary>
        /// Quoted name for predefined LorviRio Portfolio
        /// </summary>
        private const string LorviRioString = "'LorviRio'";

        /// <summary>
        /// Name for non predefined Portfolio downloaded through Portfolio/Download/{id}
        /// </summary>
        private const string DownloadedString = "Downloaded";

        /// <summary>
        /// Predefined Portfolio which is a section shown in favorites
        /// </summary>
        public const string FavoritesDocumentationSectionString = "FavoritesDocumentationSection";

        /// <summary>
        /// Constructs the PortfolioIsolatedRepository
        /// </summary>
        /// <param name="unitOfWork">UnitOfWork instance used for database connection</param>
        public PortfolioIsolatedRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        /// <summary>
        /// A null item is ignored. An empty Gid is replaced before mapping, so the caller's object
        /// and the inserted row share the same Gid; GetDownloaded relies on this when it returns
        /// the object it just inserted.
        /// </summary>
        public override async Task Insert(PortfolioMeta item)
        {
            if (item != null)
            {
                if (item.Gid == Guid.Empty)
                {
                    item.Gid = Guid.NewGuid();
                }

                Services.Portfolio.Portfolio portfolio = item.Map<Services.Portfolio.Portfolio>();
                await this.InsertInternal(portfolio);
            }
        }

        /// <summary>
        /// Lists the portfolios users see: the four fixed-name portfolios and deleted or hidden
        /// rows are left out, and predefined ones come first, then sorting is by name. It runs
        /// synchronously on the connection underlying AsyncConnection.
        /// </summary>
        public IReadOnlyList<PortfolioMeta> GetPortfolios()
        {
            // The quoted constants drop straight into the IN list, giving Name NOT IN
            // ('KeyDocuments', 'Favorites', 'ExclusiveDocuments', 'LorviRio'); rows such as
            // Downloaded are dropped only through IsHidden = 0.
            string cmd = $"SELECT * FROM {TableInfoRetriever.GetTableName(typeof(Services.Portfolio.Portfolio))} WHERE Name NOT IN ({KeyDocumentsString}, {FavoritesString}, {ExclusiveDocumentsString}, {LorviRioString}) " +
                "AND IsDeleted = 0 AND IsHidden = 0 ORDER BY IsPredefined DESC, Name";

            return this.AsyncConnection.GetConnection().Query<Services.Portfolio.Portfolio>(cmd).Map<IReadOnlyList<PortfolioMeta>>();
        }

        /// <summary>
        /// Uses the same filter as GetPortfolios plus IsPredefined = 1. Every returned row then
        /// shares that value, so the result is ordered by name alone.
        /// </summary>
        public IReadOnlyList<PortfolioMeta> GetPredefinedPortfolios()
        {
            string cmd = $"SELECT * FROM {TableInfoRetriever.GetTableName(typeof(Services.Portfolio.Portfolio))} WHERE Name NOT IN ({KeyDocumentsString}, {FavoritesString}, {ExclusiveDocumentsString}, {LorviRioString}) " +
                "AND IsDeleted = 0 AND IsHidden = 0 AND IsPredefined = 1 ORDER BY IsPredefined DESC, Name";

            return this.AsyncConnection.GetConnection().Query<Services.Portfolio.Portfolio>(cmd).Map<IReadOnlyList<PortfolioMeta>>();
        }

        public IReadOnlyList<PortfolioMeta> GetPortfoliosForUpdate()
        {
            // AND binds tighter than OR, so the condition reads (not KeyDocuments AND (DirtyFlag =
            // 1 OR UserId IS NULL)) OR (Name = 'Downloaded' AND IsPredefined = 0), and IsDeleted
            // is not checked. For example, a clean Downloaded row that has a UserId still matches
            // through the second branch.
            string cmd = $"SELECT * FROM {TableInfoRetriever.GetTableName(typeof(Services.Portfolio.Portfolio))} WHERE Name NOT IN ({KeyDocumentsString}) " +
                         $"AND ( DirtyFlag = 1 OR UserId IS NULL ) OR  Name = '{DownloadedString}' AND IsPredefined = 0";

            return this.AsyncConnection.GetConnection().Query<Services.Portfolio.Portfolio>(cmd).Map<IReadOnlyList<PortfolioMeta>>();
        }

        /// <summary>
        /// Gets predefined Favorites Portfolio
        /// </summary>
        /// <returns></returns>
        public PortfolioMeta GetFavorites()
        {
            string cmd = $"SELECT * FROM {TableInfoRetriever.GetTableName(typeof(Services.Portfolio.Portfolio))} WHERE Name = {FavoritesString}";

            // Several Favorites rows can exist, so the highest VersionNumber is picked in memory
            // after loading all of them.
            return this.AsyncConnection.GetConnection().Query<Services.Portfolio.Portfolio>(cmd)
                .OrderByDescending(portfolio => portfolio.VersionNumber)
                .FirstOrDefault()
                .Map<PortfolioMeta>();
        }

        /// <summary>
        /// Gets predefined KeyDocuments Portfolio
        /// </summary>
        /// <returns></returns>
        public PortfolioMeta GetKeyDocuments()
        {
            // LIMIT 1 keeps SingleOrDefault from throwing when duplicates exist, but with no ORDER
            // BY the query does not fix which duplicate comes back.
            string cmd = $"SELECT * FROM {TableInfoRetriever.GetTableName(typeof(Services.Portfolio.Portfolio))} WHERE Name = {KeyDocumentsString} LIMIT 1";

            return this.AsyncConnection.GetConnection().Query<Services.Portfolio.Portfolio>(cmd)
                .SingleOrDefault()
                .Map<PortfolioMeta>();
        }

        /// <summary>
        /// Gets the Downloaded Portfolio, creating it when missing
        /// </summary>
        /// <returns></returns>
        public async Task<PortfolioMeta> GetDownloaded(string portfoliosGetUrl, IDownloadService downloadService)
        {
            string cmd = $"SELECT * FROM {TableInfoRetriever.GetTableName(typeof(Services.Portfolio.Portfolio))} WHERE Name = '{DownloadedString}'";

            // Among stored Downloaded rows, the one with the highest VersionNumber wins.
            PortfolioMeta downloaded = this.AsyncConnection.GetConnection().Query<Services.Portfolio.Portfolio>(cmd)
                .OrderByDescending(portfolio => portfolio.VersionNumber)
                .FirstOrDefault()
                .Map<PortfolioMeta>();
            if (downloaded == null)
            {
                // The helper returns null when no numeric user id is stored or the download yields
                // no portfolios. In that case nothing is inserted and the caller receives null.
                downloaded = await this.CreateDownloadedHiddenPortfolio(portfoliosGetUrl, downloadService);
                if (downloaded != null)
                {
                    await this.Insert(downloaded);
                }
            }
            return downloaded;
        }

        /// <summary>
        /// Used in migration to fix earlier miss understanding on hidden portfolios - Description on IsHidden value in PortfolioMeta
        /// Changes hidden value to true as it should have been true right from the start
        /// </summary>
        public void SetDownloadedToHidden()
        {
            // Updates every Downloaded row, whatever its version, so each one drops out of
            // GetPortfolios.
            string cmd = $"UPDATE {TableInfoRetriever.GetTableName(typeof(Services.Portfolio.Portfolio))} SET IsHidden = 1 WHERE Name = '{DownloadedString}'";
            // The UPDATE runs through Query and its empty result is discarded. No write
            // transaction is entered here, unlike DeleteAllNonPredefined.
            this.AsyncConnection.GetConnection().Query<Services.Portfolio.Portfolio>(cmd);
        }

        /// <summary>
        /// Gets predefined ExclusiveDocuments Portfolio
        /// </summary>
        /// <returns></returns>
        public PortfolioMeta GetExclusiveDocuments()
        {
            string cmd = $"SELECT * FROM {TableInfoRetriever.GetTableName(typeof(Services.Portfolio.Portfolio))} WHERE Name = {ExclusiveDocumentsString} LIMIT 1";

            Services.Portfolio.Portfolio exclusiveDocuments = this.AsyncConnection.GetConnection().Query<Services.Portfolio.Portfolio>(cmd).SingleOrDefault();
            // The row is checked for null before mapping, so a missing ExclusiveDocuments
            // portfolio yields null.
            return exclusiveDocuments == null
                ? null
                : exclusiveDocuments.Map<PortfolioMeta>();
        }

        /// <summary>
        /// Get predefined LorviRio Portfolio
        /// </summary>
        /// <returns></returns>
        public PortfolioMeta GetLorviRioPortfolio()
        {
            string cmd = $"SELECT * FROM {TableInfoRetriever.GetTableName(typeof(Services.Portfolio.Portfolio))} WHERE Name = {LorviRioString} LIMIT 1";

            Services.Portfolio.Portfolio lorviRio = this.AsyncConnection.GetConnection().Query<Services.Portfolio.Portfolio>(cmd).SingleOrDefault();
            return lorviRio == null
                ? null
                : lorviRio.Map<PortfolioMeta>();
        }

        public async Task DeleteAllNonPredefined()
        {
            // Besides user portfolios, this also removes the hidden Downloaded and
            // FavoritesDocumentationSection rows, because the helpers create both with
            // IsPredefined set to false.
            string cmd = $"DELETE FROM {TableInfoRetriever.GetTableName(typeof(Services.Portfolio.Portfolio))} WHERE Name NOT IN ({KeyDocumentsString},{FavoritesString}, " +
                                                     $"{ExclusiveDocumentsString}, {LorviRioString}) AND IsPredefined = 0";
            // The write transaction is entered before the delete and committed after it. If
            // ExecuteAsync throws, Commit is not reached.
            await this.UnitOfWork.EnterWriteTransaction();
            await this.AsyncConnection.ExecuteAsync(cmd);
            this.UnitOfWork.Commit();
        }

        /// <summary>
        /// Gets the Portfolio associated to the provided Guid
        /// </summary>
        /// <param name="portfolioGuid">Gid of the portfolio</param>
        public PortfolioMeta GetByGuid(Guid portfolioGuid)
        {
            // The "N" format gives 32 hex digits with no hyphens, so the stored string Gid must
            // use that same form for Find to match.
            string strGid = portfolioGuid.ToString("N");
            Services.Portfolio.Portfolio portfolio = this.AsyncConnection.GetConnection().Find<Services.Portfolio.Portfolio>(x => x.Gid == strGid);

            if (portfolio == null)
            {
                return null;
            }

            return portfolio.Map<PortfolioMeta>();
        }

        /// <summary>
        /// Gets predefined FavoritesDocumentationSection Portfolio
        /// </summary>
        /// <returns></returns>
        public async Task<PortfolioMeta> GetFavoritesDocumentationSection()
        {
            // Ordering and LIMIT run in SQL, so SingleOrDefault sees at most one row, the one with
            // the highest version.
            string cmd = $"SELECT * FROM {TableInfoRetriever.GetTableName(typeof(Services.Portfolio.Portfolio))} WHERE Name = '{FavoritesDocumentationSectionString}' " +
                                      $"ORDER BY VersionNumber DESC LIMIT 1";

            Services.Portfolio.Portfolio portfolio = this.AsyncConnection.GetConnection().Query<Services.Portfolio.Portfolio>(cmd).SingleOrDefault();
            PortfolioMeta favoritesDocumentationSection = portfolio == null
                ? null
                : portfolio.Map<PortfolioMeta>();

            if (favoritesDocumentationSection == null)
            {
                // Unlike the Downloaded helper, this one never returns null, so a missing section
                // is always created and inserted, possibly with a null UserId.
                favoritesDocumentationSection = this.CreateFavoriteDocumentationSectionHiddenPortfolio();
                await this.Insert(favoritesDocumentationSection);
            }

            return favoritesDocumentationSection;
        }

        #region helper methods

        /// <summary>
        /// Gets a filled in hidden portfolio with Name 'Downloaded'
        /// </summary>
        public async Task<PortfolioMeta> CreateDownloadedHiddenPortfolio(string portfoliosGetUrl, IDownloadService downloadService)
        {
            int? portfolioUserId = null;

            ClientSettingsRepository clientSettingsRepository = new ClientSettingsRepository(this.UnitOfWork);
            // Only a value that parses as an int becomes the user id; a missing setting or a
            // non-numeric value leaves it null.
            ClientSetting portfolioUserIdSetting = clientSettingsRepository.Get(ClientSettingType.PortfolioUserId);
            if (portfolioUserIdSetting?.Value != null)
            {
                try
                {
                    if (int.TryParse(portfolioUserIdSetting.Value, out int tmpPortfolioUserId))
                    {
                        portfolioUserId = tmpPortfolioUserId;
                    }
                }
                catch (ArgumentException)
                {
                }
            }

            // Without a user id, no Downloaded portfolio is built and the caller inserts nothing.
            if (portfolioUserId == null)
                return null;

            // The null-conditional call turns a null download result into a null list instead of
            // throwing.
            List<PredefinedPortfolio> predefinedPortfolios = (await downloadService.GetAsync<IEnumerable<PredefinedPortfolio>>(portfoliosGetUrl, UrlType.Absolute))?.ToList();

            // Find the portfolio with the downloaded name and the latest version number. Used latest version to more easily fint the correct downloaded portfolio.
            // The new hidden portfolio must have the same gid to enable later update.

            if (predefinedPortfolios != null && predefinedPortfolios.Any())
            {
                // The list is sorted by VersionNumber descending before FirstOrDefault filters on
                // name, so the match is the Downloaded entry with the highest version. Reusing its
                // Gid keeps the local record matched to the server-side one; Guid.Parse throws
                // FormatException if that string is not a valid Guid.
                PredefinedPortfolio lastVersion = predefinedPortfolios.OrderByDescending(o => o.VersionNumber).FirstOrDefault(p => p.Name == DownloadedString);
                DateTime dt = DateTime.Now;
                // The new record has DirtyFlag 1 and a UserId, so GetPortfoliosForUpdate selects
                // it. IsHidden keeps it out of GetPortfolios, and VersionNumber starts at 1.
                return new PortfolioMeta
                {
                    Name = DownloadedString,
                    CreateDate = dt,
                    ModifyDate = dt,
                    UserId = portfolioUserId,
                    Gid = lastVersion != null ? Guid.Parse(lastVersion.Gid) : Guid.NewGuid(),
                    DirtyFlag = 1,
                    IsPredefined = false,
                    VersionNumber = 1,
                    IsHidden = true
                };
            }

            // An empty or missing download list yields null, even when a user id was found.
            return null;
        }

        /// <summary>
        /// Gets a filled in hidden portfolio with Name 'FavoritesDocumentationSection'
        /// </summary>
        private PortfolioMeta CreateFavoriteDocumentationSectionHiddenPortfolio()
        {
            int? portfolioUserId = null;
            ClientSettingsRepository clientSettingsRepository = new ClientSettingsRepository(this.UnitOfWork);
            ClientSetting portfolioUserIdSetting = clientSettingsRepository.Get(ClientSettingType.PortfolioUserId);
            // Only the setting itself is checked for null here. int.TryParse returns false for a
            // null Value, so the user id then stays null and the record is still built.
            if (portfolioUserIdSetting != null)
            {
                try
                {
                    if (int.TryParse(portfolioUserIdSetting.Value, out int tmpPortfolioUserId))
                    {
                        portfolioUserId = tmpPortfolioUserId;
                    }
                }
                catch (ArgumentException)
                {
                }
            }

            DateTime dt = DateTime.Now;
            // Each call gets a fresh Gid, because nothing remote supplies one. Hidden and dirty
            // like Downloaded, the record stays out of GetPortfolios and is picked up by
            // GetPortfoliosForUpdate.
            return new PortfolioMeta
            {
                Name = FavoritesDocumentationSectionString,
                CreateDate = dt,
                ModifyDate = dt,
                UserId = portfolioUserId,
                Gid = Guid.NewGuid(),
                DirtyFlag = 1,
                IsPredefined = false,
                VersionNumber = 1,
                IsHidden = true
            };
        }

        #endregion
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DRAVEVIO.DRASALIN.CommunicationModel.Model.Portfolio;
using PortfolioContent = DRAVEVIO.DRASALIN.CommunicationModel.Model.Portfolio.PortfolioContent;
using Newtonsoft.Json;
using VelbeVik.Services.ClientSettings;
using VelbeVik.Services.Download;
using VelbeVik.Services.Portfolio;
using VelbeVik.Services.StartupAndConfig;
using VelbeVik.Services.Update.Helpers;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Utilities.DataAccess;

namespace VelbeVik.Services.Update.JobsSpecific
{
    /// <summary>
    /// The portfolios in an update: which tables they need, whether local changes wait for upload,
    /// the upload itself, and the server's portfolios that the update stores.
    /// </summary>
    public class PortfolioSpecificJob : SpecificJobBase
    {
        /// <summary>
        /// The stored table settings of the portfolio table.
        /// </summary>
        public static Task<List<TableSettings>> GetTablesForPortfolioUpdateAsync()
        {
            using (var uow = _unitOfWorkFactory.Create())
            {
                var settings = new TableSettingsRepository(uow).Get(TableInfoRetriever.GetTableName(typeof(Portfolio.Portfolio)));
                return Task.FromResult(settings == null ? new List<TableSettings>() : new List<TableSettings> { settings });
            }
        }

        /// <summary>
        /// True for a logged-in user with changed or not yet uploaded portfolios.
        /// </summary>
        public static Task<bool> IsPortfolioSyncNeeded()
        {
            return Task.FromResult(_authenticationManager.IsUserLoggedIn && GetPortfoliosToUpload().Any());
        }

        /// <summary>
        /// Bytes that the upload sends.
        /// </summary>
        public static int GetUserPortfoliosSize()
        {
            return JsonConvert.SerializeObject(GetPortfoliosToUpload()).Length;
        }

        private static List<PredefinedPortfolio> _userPortfolios = new List<PredefinedPortfolio>();

        /// <summary>
        /// Uploads the changed portfolios and keeps them, now unchanged, in the update copy, with
        /// the server's tag of the user's portfolios stored; the user's other portfolios as the
        /// server holds them wait for StorePortfoliosAsync.
        /// False when no user is logged in or the upload fails; the caller then keeps the local ones.
        /// </summary>
        public static async Task<bool> SynchronizePersonalPortfoliosAsync(CancellationToken token)
        {
            var upload = await UploadPersonalPortfoliosAsync(token);
            _userPortfolios = upload.Item2;
            if (upload.Item1)
            {
                await EtagSpecificJob.UpdateETagAsync(null, ClientSettingType.UserPortfolioEtag, false, token);
            }
            return upload.Item1;
        }

        /// <summary>
        /// Once the user's own portfolios are in the update copy (uploaded or imported), stores the
        /// user's other portfolios from the sync, the predefined portfolios (key documents among
        /// them) and, when the store has none yet, the favourites, with the server's tag of the
        /// predefined portfolios stored; the favourite documents are then flagged from the
        /// favourites section that the copy holds.
        /// </summary>
        public static async Task StorePortfoliosAsync(CancellationToken token)
        {
            var portfolios = _userPortfolios;
            portfolios.AddRange(await _downloadService.GetAsync<List<PredefinedPortfolio>>(_urlGenerator.GetPortfoliosDownloadUrl(), UrlType.Relative, token)
                                ?? new List<PredefinedPortfolio>());
            using (var uow = _unitOfWorkFactory.Create())
            {
                if (new PortfolioIsolatedRepository(uow).GetFavorites() == null)
                {
                    _predefinedPortfolioService.EnsureFavoritesArePresent(portfolios);
                }
            }

            await _predefinedPortfolioService.InsertPredefinedPortfoliosToDb(portfolios);
            // The version check compares this tag with the server's, so the portfolios stored
            // here do not count as changed.
            await EtagSpecificJob.UpdateETagAsync(null, ClientSettingType.PredefiniedPortfolioEtag, false, token);
        }

        private static async Task<Tuple<bool, List<PredefinedPortfolio>>> UploadPersonalPortfoliosAsync(CancellationToken token)
        {
            if (!_authenticationManager.IsUserLoggedIn)
            {
                return Tuple.Create(false, new List<PredefinedPortfolio>());
            }

            try
            {
                var portfolios = GetPortfoliosToUpload();
                var uploads = portfolios.Select(p =>
                {
                    var upload = p.Item1.Map<PortfolioUpload>();
                    upload.PortfolioItem = p.Item2.Select(c => new DRAVEVIO.DRASALIN.CommunicationModel.Model.ContentItem
                    {
                        CID = c.ContentKey,
                        ContentTypeId = (int)c.ContentType,
                        SortOrder = c.SortOrder,
                        ParentGid = c.ParentGid,
                        Title = c.FolderName,
                        Url = c.Url,
                        CreateDate = c.CreateDate,
                        ModifyDate = c.ModifyDate,
                        DravevioDocumentPartId = c.DravevioDocumentPartId
                    }).ToList();
                    return upload;
                }).ToList();

                await _downloadService.PostAsync(_urlGenerator.GetPortfoliosUploadUrl(), JsonConvert.SerializeObject(uploads), UrlType.Absolute, token);

                using (var uow = _unitOfWorkFactory.CreateForUpdateCopy())
                {
                    var portfolioRepository = new PortfolioIsolatedRepository(uow);
                    var contentRepository = new PortfolioContentIsolatedRepository(uow);
                    foreach (var portfolio in portfolios)
                    {
                        portfolio.Item1.DirtyFlag = 0;
                        await portfolioRepository.InsertOrReplace(portfolio.Item1);
                        await contentRepository.InsertOrReplaceAll(portfolio.Item2);
                    }
                }

                var userPortfolios = await _downloadService.GetAsync<List<PredefinedPortfolio>>(_urlGenerator.GetPortfoliosGetUrl(), UrlType.Absolute, token)
                                     ?? new List<PredefinedPortfolio>();
                return Tuple.Create(true, userPortfolios.Where(u => portfolios.All(p => !Guid.TryParse(u.Gid, out var gid) || p.Item1.Gid != gid)).ToList());
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception e)
            {
                LogHelper.UpdateSimpleLog("SynchronizePersonalPortfoliosAsync failed: " + e);
                return Tuple.Create(false, new List<PredefinedPortfolio>());
            }
        }

        private static List<Tuple<PortfolioMeta, IList<PortfolioContent>>> GetPortfoliosToUpload()
        {
            using (var uow = _unitOfWorkFactory.Create())
            {
                var contentRepository = new PortfolioContentIsolatedRepository(uow);
                return new PortfolioIsolatedRepository(uow).GetPortfoliosForUpdate()
                    .Where(p => !p.IsPredefined)
                    .Select(p => Tuple.Create(p, contentRepository.GetPortfolioContentsForUploadByPortfolioGid(p.Gid)))
                    .ToList();
            }
        }
    }
}

/*
 * Prepares predefined portfolios and writes them to the database. EnsureFavoritesArePresent adds a
 * Favorites portfolio to the caller's list when it has none. InsertPredefinedPortfoliosToDb
 * converts each portfolio and its contents through IPortfolioItemsCreator. For a
 * documentation-section portfolio, it deletes the stored section in a separate unit of work and
 * repoints that section's contents to the new portfolio. Among portfolios with the same Favorites
 * name, lower-version duplicates and their contents are dropped. The rest is inserted in one
 * update unit of work, and favorite documents are then refreshed.
 */
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.Document;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace VelbeVik.Services.Portfolio
{
    public class PredefinedPortfolioService : IPredefinedPortfolioService
    {
        private const string FavoritesDocumentationSectionPortfolioName = "FavoritesDocumentationSection";
        private const string FavoritesPortfolioName = "Favorites";

        private readonly IUnitOfWorkFactory _unitOfWorkFactory;
        private readonly IPortfolioItemsCreator _portfolioItemsCreator;

        public PredefinedPortfolioService()
        {
            _unitOfWorkFactory = Resolver.Resolve<IUnitOfWorkFactory>();
            _portfolioItemsCreator = Resolver.Resolve<IPortfolioItemsCreator>();
        }

        public void EnsureFavoritesArePresent(IList<PredefinedPortfolio> items)
        {
            // The name match is exact and case-sensitive. The list must accept Add, so a
            // fixed-size array passed as IList throws here.
            if (!items.Any(e => e.Name == FavoritesPortfolioName))
            {
                items.Add(new PredefinedPortfolio()
                {
                    Name = FavoritesPortfolioName,
                    Gid = Guid.NewGuid().ToString("N"),
                    Headline = string.Empty,
                    Items = new List<PredefinedPortfolioContent>()
                });
            }
        }

        public async Task InsertPredefinedPortfoliosToDb(IList<PredefinedPortfolio> items)
        {
            // Empty input skips the insert and also the favorite-document refresh at the end.
            if (items == null || !items.Any())
            {
                return;
            }

            var portfolios = new List<DRAVEVIO.DRASALIN.CommunicationModel.Model.Portfolio.PortfolioMeta>();
            var portfolioContents = new List<DRAVEVIO.DRASALIN.CommunicationModel.Model.Portfolio.PortfolioContent>();

            var isFavSet = false;
            foreach (var predefinedPortfolio in items)
            {
                var portfolio = _portfolioItemsCreator.CreateFromPredefined(predefinedPortfolio);

                if (!isFavSet && predefinedPortfolio.Name == FavoritesDocumentationSectionPortfolioName)
                {
                    portfolio.IsHidden = predefinedPortfolio.Name == FavoritesDocumentationSectionPortfolioName;
                    isFavSet = true;
                }

                portfolios.Add(portfolio);

                var portfolioContent = _portfolioItemsCreator.CreateContentFromPredefinedContent(predefinedPortfolio.Items, portfolio.Gid, portfolio.IsPredefined);

                portfolioContents.AddRange(portfolioContent);

                // All returns true for an empty sequence, so a portfolio with no contents is
                // marked internal.
                portfolio.IsInternal = portfolioContent.All(e => e.IsInternal);

                // This applies to every portfolio with this name, not only the first one flagged
                // above. Each such portfolio is hidden, and the stored section is looked up and
                // deleted once per match.
                if (portfolio.Name == FavoritesDocumentationSectionPortfolioName)
                {
                    portfolio.IsHidden = true;
                   
                    using (var unitOfWork = _unitOfWorkFactory.Create())
                    {
                        var portfolioRepository = new PortfolioIsolatedRepository(unitOfWork);
                        var portfolioContentRepository = new PortfolioContentIsolatedRepository(unitOfWork);

                        // A missing section portfolio is created and stored by the lookup, so there
                        // is always one to delete.
                        var favoritesDocumentationSectionPortfolio = await portfolioRepository.GetFavoritesDocumentationSection();
                        // Removing the hyphens from the Gid string gives the 32-digit form that
                        // content rows use as their portfolio key.
                        var favoritesContents = portfolioContentRepository.GetPortfolioContentsByPortfolioGid(favoritesDocumentationSectionPortfolio.Gid.ToString().Replace("-", string.Empty));

                        await portfolioRepository.Delete(favoritesDocumentationSectionPortfolio);

                        // The existing section contents are repointed to the newly created
                        // portfolio's Gid, in the same hyphen-free format.
                        foreach (var content in favoritesContents)
                        {
                            content.ParentGid = portfolio.Gid.ToString("N");
                            content.PortfolioGid = portfolio.Gid.ToString("N");
                        }
                    }
                }
            }

            using (var unitOfWork = _unitOfWorkFactory.CreateForUpdateCopy())
            {
                var portfolioRepository = new PortfolioIsolatedRepository(unitOfWork);
                var portfolioContentRepository = new PortfolioContentIsolatedRepository(unitOfWork);

                // The inner Max runs only for portfolios that already match the name, so it never
                // runs on an empty set. For example, Favorites at versions 1 and 3 marks version 1
                // for skipping. Ties at the highest version are all kept.
                var favoritesToSkip = 
                    portfolios.Where(f => f.Name == FavoritesPortfolioName && f.VersionNumber < portfolios.Where(p => p.Name == FavoritesPortfolioName).Max(m => m.VersionNumber)).ToList();

                var favoritesDocumentationSectionItemsToSkip =
                    portfolios.Where(f => f.Name == FavoritesDocumentationSectionPortfolioName && f.VersionNumber < portfolios.Where(p => p.Name == FavoritesDocumentationSectionPortfolioName).Max(m => m.VersionNumber)).ToList();

                // Contents whose parent or portfolio Gid points at a skipped portfolio are dropped
                // with it. All four skip lists are built before any removal, so the order of the
                // removal loops does not matter.
                var favoriteContentToSkip =
                    portfolioContents.Where(c => favoritesToSkip.Any(f => f.Gid.ToString("N") == c.ParentGid || f.Gid.ToString("N") == c.PortfolioGid)).ToList();

                var favoriteDocumentationSectionContentToSkip =
                    portfolioContents.Where(c => favoritesDocumentationSectionItemsToSkip.Any(f => f.Gid.ToString("N") == c.ParentGid || f.Gid.ToString("N") == c.PortfolioGid)).ToList();

                foreach (var favorite in favoritesToSkip)
                {
                    portfolios.Remove(favorite);
                }

                foreach (var favorite in favoriteContentToSkip)
                {
                    portfolioContents.Remove(favorite);
                }

                foreach (var favorite in favoriteDocumentationSectionContentToSkip)
                {
                    portfolioContents.Remove(favorite);
                }

                foreach (var favorite in favoritesDocumentationSectionItemsToSkip)
                {
                    portfolios.Remove(favorite);
                }
                
                // Portfolios are inserted before their contents, in the same unit of work.
                await portfolioRepository.InsertAll(portfolios);
                await portfolioContentRepository.InsertAll(portfolioContents);
            }

            // Runs after the unit of work is disposed, once per non-empty call.
            await FavoriteDocumentsService.UpdateFavoriteDocuments();
        }
    }
}

/*
 * Keeps the favorite flags on stored documents in line with the favorites portfolio section.
 * UpdateFavoriteDocuments first clears every favorite flag and then sets it again for each
 * catalogue entry in the section. Documents that have left the section therefore end up unflagged.
 * Both steps share one unit of work from CreateForUpdateCopy. ClearFavoriteDocuments does only the
 * clearing step, on that kind of unit of work or a regular one.
 */
using System.Threading.Tasks;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using DRAVEVIO.DRASALIN.CommunicationModel.Model.Portfolio;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.Portfolio;
using System.Collections.Generic;
using System.Linq;

namespace VelbeVik.Services.Document
{
    public static class FavoriteDocumentsService
    {
        public static async Task UpdateFavoriteDocuments()
        {
            var favoritesSection = await Resolver.Resolve<IPortfolioService>().GetFavoritesDocumentationSection(true);
            // Without a favorites section nothing changes, so the existing flags stay as they are.
            if (favoritesSection == null)
            {
                return;
            }

            var favoritesGid = favoritesSection.Gid;

            using var uow = Resolver.Resolve<IUnitOfWorkFactory>().CreateForUpdateCopy();

            var contentsRepo = new PortfolioContentIsolatedRepository(uow);
            var portfolioContents = contentsRepo.GetPortfolioContentsByPortfolioGid(favoritesGid);

            var documentRepo = new DocumentItemRepository(uow);
            var allFavorites = documentRepo.GetAllFavoriteDocuments(DocumentAvailabilityType.All);
            // Clearing has to run before the setting loop below; in the reverse order it would
            // wipe the flags just set.
            foreach (var document in allFavorites)
            {
                await documentRepo.UpdateFavoriteStatus(document.DocumentId.ToString(), document.DravevioDocumentId, document.DravevioDocumentPartId, false);
            }

            foreach (var portfolioContent in portfolioContents)
            {
                // Only catalogue documents are synced (a documentation row marks its favourite
                // AnyDocumentation); user documents and other content types are skipped.
                if (portfolioContent.ContentType == DRAVEVIO.DRASALIN.CommunicationModel.Enum.ContentType.Document
                    || portfolioContent.ContentType == DRAVEVIO.DRASALIN.CommunicationModel.Enum.ContentType.AnyDocumentation)
                {
                    // For a key "X^Y", Y goes into the first id argument and X into the second,
                    // the slot the clearing loop fills with DravevioDocumentId. A key without "^"
                    // leaves Y empty.
                    var contentKeys = SplitFavoriteContentKey(portfolioContent.ContentKey);
                    var docId = contentKeys[1];
                    var personalCode = contentKeys[0];
                    var partId = portfolioContent.DravevioDocumentPartId;

                    await documentRepo.UpdateFavoriteStatus(docId, personalCode, partId, true);
                }
            }
        }

        public static async Task ClearFavoriteDocuments(bool useBackup = false)
        {
            // useBackup picks the update-copy unit of work that UpdateFavoriteDocuments also uses;
            // otherwise a regular one is created. The using declaration disposes it when the
            // method ends.
            using var uow = useBackup ? Resolver.Resolve<IUnitOfWorkFactory>().CreateForUpdateCopy() : Resolver.Resolve<IUnitOfWorkFactory>().Create();

            var documentRepo = new DocumentItemRepository(uow);
            var allFavorites = documentRepo.GetAllFavoriteDocuments(DocumentAvailabilityType.All);
            foreach (var document in allFavorites)
            {
                await documentRepo.UpdateFavoriteStatus(document.DocumentId.ToString(), document.DravevioDocumentId, document.DravevioDocumentPartId, false);
            }
        }

        public static IList<string> SplitFavoriteContentKey(string contentKey)
        {
            // Pads the result to at least two entries: "abc" gives ["abc", ""], while "a^b^c"
            // keeps all three. A null key throws.
            var keys = contentKey.Split('^').ToList();
            while (keys.Count < 2)
            {
                keys.Add(string.Empty);
            }

            return keys;
        }
    }
}

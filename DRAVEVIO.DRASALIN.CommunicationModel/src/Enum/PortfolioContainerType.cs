/*
 * Numbers the kinds of portfolio container; Exclusive, Favourite and KeyDocument are aliases of
 * the values 7, 4 and 3.
 */
namespace DRAVEVIO.DRASALIN.CommunicationModel.Enum
{
    public enum PortfolioContainerType
    {
        /// <summary>
        /// Kind of portfolio container; its values differ from PortfolioKind.
        /// </summary>
        Portfolio = 0,
        PredefinedPortfolio = 1,
        Folder = 2,
        KeyDocuments = 3,
        Favorites = 4,
        PersonalDocuments = 5,
        ImportedDocuments = 6,
        ExclusiveDocuments = 7,
        StoredDocuments = 8,
        Exclusive = ExclusiveDocuments,
        Favourite = Favorites,
        KeyDocument = KeyDocuments,
        /// <summary>
        /// None is 9, not 0, so a default-initialized field reads as Portfolio; the values after it
        /// continue up to 20 without gaps.
        /// </summary>
        None = 9,
        CopiedPortfolio = 10,
        CuratedFavoritesPortfolio = 11,
        Presentation = 12,
        PrivatePortfolio = 13,
        PublicPublishedPortfolio = 14,
        PublicUnpublishedPortfolio = 15,
        Role = 16,
        User = 17,
        UserFavoriteFolder = 18,
        UserFavourite = 19,
        UserTopLevelFolder = 20
    }
}

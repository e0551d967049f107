/*
 * Numbers portfolio kinds; Document, Normal and Standard all equal Regular (0), and both
 * ExclusiveDocoments and ExclusiveDocuments equal Exclusives (3).
 */
namespace DRAVEVIO.DRASALIN.CommunicationModel.Enum
{
    public enum PortfolioKind
    {
        /// <summary>
        /// Values are not the same as PortfolioContainerType; map the two explicitly.
        /// </summary>
        Regular = 0,
        KeyDocuments = 1,
        Favorites = 2,
        Exclusives = 3,
        Document = Regular,
        Normal = Regular,
        Standard = Regular,
        Favourite = Favorites,
        KeyDocument = KeyDocuments,
        ExclusiveDocoments = Exclusives,
        ExclusiveDocuments = Exclusives,
        /// <summary>
        /// None (4), NotSet (8) and Unknown (13) are three distinct values, and none of them is the
        /// default 0.
        /// </summary>
        None = 4,
        Content = 5,
        Custom = 6,
        HomeScreen = 7,
        NotSet = 8,
        Own = 9,
        PredefinedPortfolio = 10,
        RelationsFolder = 11,
        Shared = 12,
        Unknown = 13
    };
}

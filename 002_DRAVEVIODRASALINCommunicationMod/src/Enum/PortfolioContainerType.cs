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
    }
}

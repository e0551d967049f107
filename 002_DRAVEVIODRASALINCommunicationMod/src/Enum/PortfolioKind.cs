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
    };
}

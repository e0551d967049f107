/*
 * Enumerates portfolio kinds with explicit values 0 to 3; the default value is Regular.
 */
namespace DRAVEVIO.DRASALIN.CommunicationModel
{
    public enum PortfolioKind
    {
        Regular = 0,
        KeyDocuments = 1,
        Favorites = 2,
        Exclusives = 3
    }
}

/*
 * Service codes with explicit values 0 to 2, so reordering keeps stored integers unchanged.
 */
namespace DRAVEVIO.DRASALIN.CommunicationModel.Enum
{
    public enum IAServices
    {
        IAServServicesBySystems = 0,
        IAServPopularServices = 1,
        IAServEnergy = 2
    }
}

/*
 * Channel relationship codes with explicit values 0 to 6, keeping stored integers stable if
 * members move.
 */
namespace DRAVEVIO.DRASALIN.CommunicationModel.Enum
{
    public enum Relationships
    {
        ChannelIntegrator = 0,
        ChannelDistributorAnixter = 1,
        ChannelDistributor = 2,
        ChannelInstaller = 3,
        ChannelOEM = 4,
        ChannelConsultant = 5,
        ChannelPanelBuilder = 6,
    }
}

/*
 * Device platform codes with explicit values 0 to 2, so reordering members keeps stored integers
 * stable.
 */
namespace DRAVEVIO.DRASALIN.CommunicationModel.Enum
{
    public enum DeviceSystem
    {
        iOS = 0,
        Android = 1,
        Windows = 2
    }
}

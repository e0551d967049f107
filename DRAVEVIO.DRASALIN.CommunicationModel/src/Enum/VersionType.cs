/*
 * Version lifecycle states; zero, the default value of the enum, is Importing.
 */
namespace DRAVEVIO.DRASALIN.CommunicationModel.Enum
{
    public enum VersionType
    {
        Importing = 0,
        Current = 1,
        Obsolete = 2,
        Incomplete = 3
    }
}

/*
 * Run states used by ImporterHistory.Status; zero, the default, means Running.
 */
namespace DRAVEVIO.DRASALIN.CommunicationModel.Enum
{
    public enum StatusEnum
    {
        Running = 0,
        Succeeded = 1,
        Failed = 2,
    }
}

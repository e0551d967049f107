/*
 * Creates sessions, with or without parameters, and saves them; DownloadStatGateway forwards each
 * of its calls here.
 */
namespace DRAVEVIO.DRASALIN.Common.Utilities.DownloadStatistics
{
    public interface IDownloadStatsService
    {
        DownloadStatsSession CreateAndStartSession();

        DownloadStatsSession CreateAndStartSession(DownStatParamCollection parameters);

        void SaveSession(DownloadStatsSession session);
    }
}

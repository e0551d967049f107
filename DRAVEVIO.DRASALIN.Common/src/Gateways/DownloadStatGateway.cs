/*
 * Static front for download-statistics sessions. Each call asks the stored factory for an
 * IDownloadStatsService and forwards to it, so a session created here is later handed back to
 * SaveSession. The factory must be set through _initialize first, or calls throw
 * NullReferenceException.
 */
using DRAVEVIO.DRASALIN.Common.Gateways.Interfaces;
using DRAVEVIO.DRASALIN.Common.Utilities.DownloadStatistics;

namespace DRAVEVIO.DRASALIN.Common.Gateways
{
    /// <summary>
    /// DI for DownloadStatisticsService
    /// </summary>
    public static class DownloadStatGateway
    {
        private static IDownloadStatsServiceFactory _factory;

        public static void _initialize(IDownloadStatsServiceFactory factory)
        {
            _factory = factory;
        }

        public static DownloadStatsSession CreateAndStartSession()
        {
            return _factory.GetInstance().CreateAndStartSession();
        }

        public static DownloadStatsSession CreateAndStartSession(DownStatParamCollection parameters)
        {
            return _factory.GetInstance().CreateAndStartSession(parameters);
        }

        public static void SaveSession(DownloadStatsSession session)
        {
            _factory.GetInstance().SaveSession(session);
        }
    }
}

/*
 * Sends error-tracking records through a reliable sender taken from the stored factory. Every call
 * is null-conditional, so before _initialize, or when the factory returns null, sends and worker
 * calls do nothing.
 */
using DRAVEVIO.DRASALIN.Common.Gateways.Interfaces;
using DRAVEVIO.DRASALIN.Common.Utilities.ErrorTracing;
using DRAVEVIO.DRASALIN.Common.Utilities.GoogleAnalytics;
using DRAVEVIO.DRASALIN.Common.Utilities.ReliableSender;

namespace DRAVEVIO.DRASALIN.Common.Gateways
{
    public static class ErrorSenderGateway
    {
        private static IReliableSenderFactory<ErrorTrackData> _factory;

        public static void _initialize(IReliableSenderFactory<ErrorTrackData> factory)
        {
            _factory = factory;
        }

        public static void Send(ErrorTrackData item)
        {
            // The installation id is stamped before the null checks, so the caller's item is
            // changed even when nothing is sent; a null item throws here.
            item.InstallationId = GoogleAnalyticsClient.InstallationGuid;
            _factory?.GetInstance()?.Send(item);
        }

        public static void StartWorker()
        {
            _factory?.GetInstance()?.StartWorkerAsync();
        }

        public static void StopWorker()
        {
            _factory?.GetInstance()?.StopWorker();
        }
    }
}

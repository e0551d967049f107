/*
 * Forwards analytics hits, and worker start and stop, to the sender that the stored factory
 * returns, asking the factory again on each call. Initialize must run first; no member checks for
 * null.
 */
using DRAVEVIO.DRASALIN.Common.Gateways.Interfaces;
using DRAVEVIO.DRASALIN.Common.Utilities.GoogleAnalytics;
using DRAVEVIO.DRASALIN.Common.Utilities.ReliableSender;

namespace DRAVEVIO.DRASALIN.Common.Gateways
{
    public static class GaSenderGateway
    {
        private static IReliableSenderFactory<GaTrackData> _factory;

        public static void Initialize(IReliableSenderFactory<GaTrackData> factory)
        {
            _factory = factory;
        }

        public static void Send(GaTrackData item)
        {
            _factory.GetInstance().Send(item);
        }

        public static void StartWorker()
        {
            _factory.GetInstance().StartWorkerAsync();
        }

        public static void StopWorker()
        {
            _factory.GetInstance().StopWorker();
        }
    }
}

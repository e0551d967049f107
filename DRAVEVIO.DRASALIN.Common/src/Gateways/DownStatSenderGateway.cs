/*
 * Forwards download-statistics items, and worker start and stop, to the sender that the stored
 * factory returns, asking the factory again on every call. _initialize must run first: no member
 * checks for null, so before that each call throws NullReferenceException.
 */
using DRAVEVIO.DRASALIN.Common.Gateways.Interfaces;
using DRAVEVIO.DRASALIN.Common.Utilities.DownloadStatistics;
using DRAVEVIO.DRASALIN.Common.Utilities.ReliableSender;

namespace DRAVEVIO.DRASALIN.Common.Gateways
{
    public static class DownStatSenderGateway
    {
        private static IReliableSenderFactory<DownStatDto> _factory;

        public static void _initialize(IReliableSenderFactory<DownStatDto> factory)
        {
            _factory = factory;
        }

        public static void Send(DownStatDto item)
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

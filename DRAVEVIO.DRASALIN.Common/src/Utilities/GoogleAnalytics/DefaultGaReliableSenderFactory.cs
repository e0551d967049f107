/*
 * Builds and caches the reliable sender that stores Google Analytics hits as files in a "gatrace"
 * folder under local application data. The constructor fills in the configuration. Its send
 * callback turns each restored hit into a URL and deletes the hit's file only when the request
 * returns true. The caller supplies the semaphore shared with other senders and the gate that
 * decides whether sending is allowed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using DRAVEVIO.DRASALIN.Common.Gateways;
using DRAVEVIO.DRASALIN.Common.Gateways.Interfaces;
using DRAVEVIO.DRASALIN.Common.Utilities.ReliableSender;
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.DRASALIN.Common.Utilities.GoogleAnalytics
{
    [ExcludeFromCodeCoverage]
    public class DefaultGaReliableSenderFactory : IReliableSenderFactory<GaTrackData>
    {
        private IReliableSender<GaTrackData> _sender;
        private ReliableSenderConfiguration<GaTrackData> _config;

        private const string StorageFolderName = "gatrace";

        public DefaultGaReliableSenderFactory(SemaphoreSlim senderSemaphore, Func<bool> canSend)
        {
            var appDataPath = PathManagerGateway.GetLocalApplicationDataPath();

            // The worker wakes every 30 seconds. MaxSimultanousRequests is left unset, so each
            // batch holds at most the service default of 50 files.
            _config = new ReliableSenderConfiguration<GaTrackData>()
            {
                PeriodicWorkerDelay = TimeSpan.FromSeconds(30),
                StorageFolder = Path.Combine(appDataPath, StorageFolderName),
                SendMethod = SendMethod,
                CanSend = canSend,
                SendSemaphore = senderSemaphore
            };

        }

        /// <summary>
        /// Each file is deleted only after its POST succeeds. If a POST throws, it and the later
        /// items in the batch stay on disk.
        /// </summary>
        private async Task SendMethod(IEnumerable<RestoredSenderData<GaTrackData>> aggregatedData)
        {

            foreach (var trackData in aggregatedData)
            {
                // A false result keeps the file and moves on to the next item, so that hit is
                // retried on a later cycle.
                if (await NetworkManagerGateway.GetWithUserAgent(GoogleAnalyticsGateway.PrepareUrl(trackData.RestoredData)))
                    FileSystemGateway.DeleteFile(trackData.Filename);
            }
        }

        public IReliableSender<GaTrackData> GetInstance()
        {
            // The first call creates the service and later calls return the same one. Its worker
            // is not started here.
            return _sender ?? (_sender = new ReliableSenderService<GaTrackData>(_config));
        }
    }
}

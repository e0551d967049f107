using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DRAVEVIO.DRASALIN.Common.Gateways;
using DRAVEVIO.DRASALIN.Common.Gateways.Interfaces;
using Newtonsoft.Json;

namespace DRAVEVIO.DRASALIN.Common.Utilities.ReliableSender
{
    /// <summary>
    /// The sender factory of ErrorSenderGateway (ErrorTrackData) and DownStatSenderGateway
    /// (DownStatDto): pending items are stored under local application data in the given folder and
    /// posted every 30 seconds, each batch as one JSON array, to the address the url function gives
    /// at that time.
    /// </summary>
    public class DefaultJsonReliableSenderFactory<T> : IReliableSenderFactory<T>
    {
        private IReliableSender<T> _sender;
        private readonly ReliableSenderConfiguration<T> _config;
        private readonly Func<string> _url;

        public DefaultJsonReliableSenderFactory(Func<string> url, string storageFolderName, SemaphoreSlim senderSemaphore, Func<bool> canSend)
        {
            _url = url;
            _config = new ReliableSenderConfiguration<T>
            {
                PeriodicWorkerDelay = TimeSpan.FromSeconds(30),
                StorageFolder = Path.Combine(PathManagerGateway.GetLocalApplicationDataPath(), storageFolderName),
                SendMethod = SendMethod,
                CanSend = canSend,
                SendSemaphore = senderSemaphore
            };
        }

        /// <summary>
        /// The files of the batch are deleted once the server has taken it; a failed post keeps
        /// them for the next cycle.
        /// </summary>
        private async Task SendMethod(IReadOnlyList<RestoredSenderData<T>> aggregatedData)
        {
            if (aggregatedData.Count == 0)
            {
                return;
            }

            await NetworkManagerGateway.PostJsonAsync(_url(), JsonConvert.SerializeObject(aggregatedData.Select(d => d.RestoredData)), null);
            foreach (var data in aggregatedData)
            {
                FileSystemGateway.DeleteFile(data.Filename);
            }
        }

        public IReliableSender<T> GetInstance()
        {
            return _sender ?? (_sender = new ReliableSenderService<T>(_config));
        }
    }
}

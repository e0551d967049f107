/*
 * Stores each item as a JSON file with a random name in the configured folder. Nothing is sent
 * until StartWorkerAsync runs a loop, and each pass of that loop takes the shared semaphore. If
 * the network is connected and CanSend allows it, the pass restores a batch of files and hands it
 * to SendMethod, which is responsible for deleting the files it has sent. Files stay on disk until
 * then, so stored items can be sent after a restart.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DRAVEVIO.DRASALIN.Common.Gateways;
using Newtonsoft.Json;

namespace DRAVEVIO.DRASALIN.Common.Utilities.ReliableSender
{
    using System.Diagnostics.CodeAnalysis;

    [ExcludeFromCodeCoverage]
    public class ReliableSenderService<T> : IReliableSender<T>
    {
        private readonly ReliableSenderConfiguration<T> _config;
        private CancellationTokenSource _tokenSource;

        /// <summary>
        /// Batch limit used when the configuration leaves MaxSimultanousRequests unset.
        /// </summary>
        private const int DefaultSimultanousRequests = 50;
        public ReliableSenderService(ReliableSenderConfiguration<T> config)
        {
            _config = config ?? throw new ArgumentNullException(nameof(config));
        }

        public void Send(T item)
        {
            var serializedObject = JsonConvert.SerializeObject(item);
            // Writes on the caller's thread. The item is only stored here, not sent.
            Store(serializedObject);
        }

        /// <summary>
        /// Being async void, this returns to the caller at its first await, and the caller cannot
        /// await it. After StopWorker, IsStarted is false again, so a later call creates a fresh
        /// token source and a new loop.
        /// </summary>
        public async void StartWorkerAsync()
        {
            if (IsStarted)
            {
                return;
            }

            _tokenSource = new CancellationTokenSource();


            try
            {
                await Task.Run(async () =>
                    {
                        while (IsStarted)
                        {
                            // The semaphore may be shared with other senders. It is released in
                            // finally even when a pass throws.
                            await _config.SendSemaphore.WaitAsync();
                            try
                            {
                                // Both checks run again before every batch, so the pass is skipped
                                // while offline or while CanSend returns false.
                                if (NetworkManagerGateway.IsConnected() && _config.CanSend())
                                {
                                    await ProcessFilesAsync();
                                }
                            }
                            catch (TaskCanceledException)
                            {
                                //do nothing
                            }
                            catch (Exception)
                            {
                                //do nothing
                            }
                            finally
                            {
                                _config.SendSemaphore.Release();
                            }

                            try
                            {
                                // StopWorker cancels this delay. The exception is swallowed and
                                // the while condition then sees IsStarted as false and exits.
                                await Task.Delay(_config.PeriodicWorkerDelay, _tokenSource.Token);
                            }
                            catch (TaskCanceledException)
                            {
                                //do nothing
                            }
                        }
                    }, _tokenSource.Token
                );
            }
            catch (TaskCanceledException)
            {
                // Call was to cancel the task. Let's ignore it
            }
        }

        public void StopWorker()
        {
            if (!IsStarted)
            {
                return;
            }

            _tokenSource.Cancel();
        }

        private int MaxSimultanousRequests => _config.MaxSimultanousRequests ?? DefaultSimultanousRequests;
        /// <summary>
        /// True only between StartWorkerAsync and StopWorker.
        /// </summary>
        private bool IsStarted => _tokenSource != null && !_tokenSource.IsCancellationRequested;

        private string GetFileName()
        {
            // The "N" format gives 32 hex digits with no hyphens, for example a name like "<32
            // hex>.json".
            return $"{Guid.NewGuid().ToString("N")}.json";
        }

        private void Store(string serialized)
        {
            FileSystemGateway.CreateDirectoryIfNotExists(_config.StorageFolder);

            using (var fileStream = FileSystemGateway.CreateFile(Path.Combine(_config.StorageFolder, GetFileName())))
            using (var streamWriter = new StreamWriter(fileStream))
            {
                streamWriter.WriteLine(serialized);
            }
        }

        private RestoredSenderData<T> Restore(string filePath)
        {
            using (var fileStream = FileSystemGateway.GetFile(filePath))
            using (var streamReader = new StreamReader(fileStream))
            {
                // A deserialization failure throws, and TryRestore turns that into null.
                var data = JsonConvert.DeserializeObject<T>(streamReader.ReadToEnd());
                return new RestoredSenderData<T> { RestoredData = data, Filename = filePath };
            }
        }

        private async Task ProcessFilesAsync()
        {
            // Files that cannot be restored are skipped and left on disk, so one unreadable file
            // does not block the rest. A limit of zero sends an empty list.
            var aggregatedData = FileSystemGateway.ListFiles(_config.StorageFolder)
                .Select(TryRestore)
                .Where(restored => restored != null)
                .Take(MaxSimultanousRequests)
                .ToList();

            // SendMethod decides which files to delete. Any files it leaves are picked up again on
            // the next cycle.
            await _config.SendMethod(aggregatedData);
        }

        private RestoredSenderData<T> TryRestore(string filePath)
        {
            try
            {
                return Restore(filePath);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}

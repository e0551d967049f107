/*
 * Settings that one ReliableSenderService reads on every cycle: where the files live, how a batch
 * is sent, and when the sender may run.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;

namespace DRAVEVIO.DRASALIN.Common.Utilities.ReliableSender
{
    [ExcludeFromCodeCoverage]
    public class ReliableSenderConfiguration<T>
    {
        public string StorageFolder { get; set; }

        public Func<IReadOnlyList<RestoredSenderData<T>>, Task> SendMethod { get; set; }

        public TimeSpan PeriodicWorkerDelay { get; set; }
        /// <summary>
        /// When null, the service's default batch limit of 50 applies.
        /// </summary>
        public int? MaxSimultanousRequests { get; set; }

        public Func<bool> CanSend { get; set; }
        public SemaphoreSlim SendSemaphore { get; set; }
    }
}

/*
 * Base for tasks run by BackgroundTaskManager. Passing an interval makes the task periodic;
 * omitting it leaves Interval at zero and IsPeriodic false, so the manager runs the task once as
 * soon as it sees it. Subclasses set IsRunning and ExecutedDateTime.
 */
using VelbeVik.Services.Utilities.Messaging;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using System;
using System.Threading.Tasks;

namespace VelbeVik.Services.BackgroundTaskManager
{
    public abstract class BaseBackgroundTask : IBackgroundTask
    {
        protected readonly IMessenger Messenger;

        protected BaseBackgroundTask(TimeSpan? interval = null)
        {
            Messenger = Resolver.Resolve<IMessenger>();
            if (interval != null)
            {
                Interval = interval.Value;
                IsPeriodic = true;
            }
        }

        public bool IsPeriodic { get; }
        public bool IsRunning { get; protected set; }
        public TimeSpan Interval { get; }
        public DateTime ExecutedDateTime { get; protected set; }
        public abstract Task<bool> StartTask();
    }
}

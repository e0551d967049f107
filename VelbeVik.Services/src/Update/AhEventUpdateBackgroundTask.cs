/*
 * Runs the event updater once as a background task, passing a two-minute span to the base class.
 * After the update it marks the task stopped, records the time and sends a task-ended message
 * reporting success.
 */
namespace VelbeVik.Services.Update
{
    using System;
    using System.Threading.Tasks;
    using BackgroundTaskManager;
    using AhEvents;
    using Utilities.Messaging;

    public class AhEventUpdateBackgroundTask : BaseBackgroundTask
    {
        private readonly IAhEventUpdater _ahEventUpdater;

        public AhEventUpdateBackgroundTask(IAhEventUpdater ahEventUpdater) : base(TimeSpan.FromMinutes(2))
        {
            _ahEventUpdater = ahEventUpdater;
        }

        public override async Task<bool> StartTask()
        {
            IsRunning = true;

            await _ahEventUpdater.UpdateEvent();

            IsRunning = false;
            // Set only after the update has finished, so it holds the end time rather than the
            // start time.
            ExecutedDateTime = DateTime.Now;

            Messenger.Send(MessageKeys.LongRunningTaskEnded, new LongRunningTaskEndedArgs("AhEventUpdateBackgroundTask", true, null));

            return true;
        }
    }
}

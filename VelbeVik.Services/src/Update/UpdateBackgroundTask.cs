/*
 * Runs a data update through the update service as a background task, optionally follows it with
 * an event update, and reports the outcome. StartTask passes the stored update type, both progress
 * reporters, the cancellation token, the config and the error-suppression flag to the service. Any
 * exception from either await is caught rather than rethrown. The finally block then clears
 * IsRunning and sends a task-ended message whose success flag and exception show what happened.
 */
namespace VelbeVik.Services.Update
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    using BackgroundTaskManager;
    using Download;
    using Model;
    using AhEvents;
    using Utilities.Messaging;
    using Helpers;
    using Xamarin.Forms;
    using Newtonsoft.Json;

    public class UpdateBackgroundTask : BaseBackgroundTask
    {
        private readonly UpdateType _updateType;

        private readonly CancellationToken _token;

        private readonly PartialUpdateConfig _config;

        private readonly bool _suppressErrorMessages;

        private readonly IUpdateService _updateService;

        private readonly IAhEventUpdater _ahEventUpdater;

        private readonly IProgress<DownloadBytesProgress> _userProgressReporter;

        private readonly IProgress<UpdateJobProgress> _updateJobProgressReporter;

        /// <summary>
        /// Config, error suppression and the event updater are optional. A null event updater skips
        /// the event step.
        /// </summary>
        public UpdateBackgroundTask(IUpdateService updateService, UpdateType updateType, IProgress<DownloadBytesProgress> userProgressReporter, IProgress<UpdateJobProgress> updateJobProgressReporter, CancellationToken token, PartialUpdateConfig config = null, bool suppressErrorMessages = false, IAhEventUpdater ahEventUpdater = null)
        {
            _updateType = updateType;
            _token = token;
            _config = config;
            _updateService = updateService;
            _ahEventUpdater = ahEventUpdater;
            _userProgressReporter = userProgressReporter;
            _suppressErrorMessages = suppressErrorMessages;
            _updateJobProgressReporter = updateJobProgressReporter;
        }

        public override async Task<bool> StartTask()
        {
            Exception exception = null;

            IsRunning = true;

            try
            {
                await _updateService.UpdateAsync(_updateType, this._userProgressReporter, this._updateJobProgressReporter, _token, _config,
                                            _suppressErrorMessages);

                // The event update runs only after the main update has finished without throwing.
                if (_ahEventUpdater != null)
                {
                    await _ahEventUpdater.UpdateEvent();
                }
            }
            catch (Exception e)
            {
                exception = e;
            }
            finally
            {
                IsRunning = false;

                Messenger.Send(
                    MessageKeys.LongRunningTaskEnded,
                    new LongRunningTaskEndedArgs("UpdateBackgroundTask", exception == null, exception));
            }

            // Returns true even on failure, so callers learn the outcome from the message's
            // success flag and exception.
            return true;
        }
    }
}

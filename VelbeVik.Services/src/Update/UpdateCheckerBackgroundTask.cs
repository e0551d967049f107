/*
 * Wraps one pass of the update checker as a background task. StartTask sets IsRunning, awaits a
 * single UpdateCheckerLoop call on the injected service, clears the flag, stamps ExecutedDateTime
 * and always returns true.
 */
using System;
using System.Threading.Tasks;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using VelbeVik.Services.BackgroundTaskManager;

namespace VelbeVik.Services.Update
{
    public class UpdateCheckerBackgroundTask : BaseBackgroundTask
    {
        private readonly IUpdateCheckerService _updateCheckerService;

        public UpdateCheckerBackgroundTask(IUpdateCheckerService updateCheckerService) : base(TimeSpan.FromMinutes(1))        
        {
            _updateCheckerService = updateCheckerService;
        }

        public override async Task<bool> StartTask()
        {
            IsRunning = true;
            await _updateCheckerService.UpdateCheckerLoop();
            IsRunning = false;
            ExecutedDateTime = DateTime.Now;

            return true;
        }
    }
}

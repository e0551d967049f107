/*
 * A task that runs once or repeats at Interval, and exposes its running state and execution time.
 */
using System;
using System.Threading.Tasks;

namespace VelbeVik.Services.BackgroundTaskManager
{
    public interface IBackgroundTask
    {
        bool IsPeriodic { get; }
        bool IsRunning { get; }
        TimeSpan Interval { get; }
        DateTime ExecutedDateTime { get; }
        Task<bool> StartTask();
    }
}

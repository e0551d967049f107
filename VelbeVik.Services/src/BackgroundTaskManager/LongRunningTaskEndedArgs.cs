/*
 * Carries a task's name, whether it completed and any exception it raised; the constructor sets
 * all three, and each stays settable afterwards.
 */
using System;

namespace VelbeVik.Services.BackgroundTaskManager
{
    public class LongRunningTaskEndedArgs
    {
        public LongRunningTaskEndedArgs(string taskName, bool isCompleted, Exception exception)
        {
            TaskName = taskName;
            IsCompleted = isCompleted;
            Exception = exception;
        }

        public string TaskName { get; set; }
        public bool IsCompleted { get; set; }
        public Exception Exception { get; set; }
    }
}

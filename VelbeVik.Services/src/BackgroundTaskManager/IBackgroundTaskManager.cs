/*
 * Registers tasks through factory delegates, hands one out through GetTask, starts processing with
 * Start, and empties the collection with Clear.
 */
using System;
using System.Threading.Tasks;

namespace VelbeVik.Services.BackgroundTaskManager
{
    public interface IBackgroundTaskManager
    {
        void Add<T>(Func<T> schedule) where T : IBackgroundTask;
        void Clear();
        IBackgroundTask GetTask();
        Task Start();
    }
}

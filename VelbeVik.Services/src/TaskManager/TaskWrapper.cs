/*
 * Pairs a task with a fresh Guid and its own cancellation source, and raises TaskCompleted with
 * the task's faulted flag once the task finishes. The completion hook is attached in the
 * constructor, so a handler added later can miss a task that was already done.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace VelbeVik.Services.TaskManager
{
    public class TaskWrapper
    {
        private readonly CancellationTokenSource _cancellationTokenSource;

        public TaskWrapper(Task t)
        {
            Task = t;
            _cancellationTokenSource = new CancellationTokenSource();
            Task.GetAwaiter().OnCompleted(OnCompleted);
        }

        private void OnCompleted()
        {
            TaskCompleted?.Invoke(this, Task.IsFaulted);
        }

        public Guid Id { get; } = Guid.NewGuid();

        public Task Task { get; }

        public CancellationToken CancellationToken => _cancellationTokenSource.Token;

        public event EventHandler<bool> TaskCompleted;

        /// <summary>
        /// Task.Dispose throws InvalidOperationException for a task that has not completed; that
        /// case is swallowed here.
        /// </summary>
        public void DisposeTask()
        {
            try
            {
                Task.Dispose();
            }
            catch (InvalidOperationException)
            {
            }
        }

        public void Cancel()
        {
            _cancellationTokenSource.Cancel();
        }
    }
}

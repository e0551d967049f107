/*
 * Runs work on the thread pool and keeps a static registry of unfinished tasks, each under a fresh
 * Guid. Each Run overload starts the work and wraps it in a TaskWrapper. When the task completes,
 * its wrapper is removed from the registry, the exception is logged if the task faulted, and the
 * task is disposed. CancelAllTasks signals the token of each registered wrapper. IsAnyTaskRunning
 * reports whether the registry still holds any entry.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelbeVik.Services.Update.Helpers;

namespace VelbeVik.Services.TaskManager
{
    public static class TaskManager
    {
        /// <summary>
        /// An entry lives from AddNewTask until FinishTask removes it on completion.
        /// </summary>
        private static readonly ConcurrentDictionary<Guid, TaskWrapper> TaskItems = new ConcurrentDictionary<Guid, TaskWrapper>();

        public static void Run(Action action)
        {
            StartTask(Task.Run(action));
        }

        public static void Run(Action action, CancellationToken cancellationToken)
        {
            StartTask(Task.Run(action, cancellationToken), cancellationToken);
        }

        public static void Run(Func<Task> function)
        {
            StartTask(Task.Run(function));
        }

        public static void Run(Func<Task> function, CancellationToken cancellationToken)
        {
            StartTask(Task.Run(function, cancellationToken), cancellationToken);
        }

        private static void StartTask(Task task, CancellationToken cancellationToken = default(CancellationToken))
        {
            var taskWrapper = AddNewTask(task);
            // A linked source is made only when the caller passed a non-default token, so
            // cancelling either the wrapper or the caller cancels the combined token; with the
            // default token, the wrapper's own token is used alone.
            var cancellationTokenSource = cancellationToken != default(CancellationToken)
                    ? CancellationTokenSource.CreateLinkedTokenSource(taskWrapper.CancellationToken, cancellationToken)
                    : null;

            var finalCancellationToken = cancellationTokenSource?.Token ?? taskWrapper.CancellationToken;

            // The awaited work was already started by Task.Run in the public overload; this second
            // pool task only awaits it, and finalCancellationToken applies to this awaiting task.
            Task.Run(
                 async () =>
                 {
                     await taskWrapper.Task;
                 },
                 finalCancellationToken);
        }

        private static TaskWrapper AddNewTask(Task task)
        {
            var item = new TaskWrapper(task);
            var wasTaskSuccessfullyAdded = TaskItems.TryAdd(item.Id, item);
            SubscribeItemEvents(item);
            // The task may have finished before the completion handler was subscribed, so the
            // event could be missed; finishing it here covers that case, and TryRemove in
            // FinishTask turns a later call from the event into a no-op.
            if (item.Task.IsCompleted)
            {
                FinishTask(item, item.Task.IsFaulted);
            }

            return item;
        }

        private static void SubscribeItemEvents(TaskWrapper item)
        {
            // Removing first keeps the handler attached once, even if this is called again for the
            // same wrapper.
            item.TaskCompleted -= ItemOnTaskCompleted;
            item.TaskCompleted += ItemOnTaskCompleted;
        }

        private static void ItemOnTaskCompleted(object sender, bool e)
        {
            if (sender is TaskWrapper taskWrapper)
            {
                FinishTask(taskWrapper, e);
            }
        }

        private static void FinishTask(TaskWrapper taskWrapper, bool isFaulted)
        {
            // TryRemove succeeds for only one caller, so logging, unsubscribing and disposing
            // happen once per wrapper even when both the early check and the event fire.
            var wasTaskSuccessfullyRemoved = TaskItems.TryRemove(taskWrapper.Id, out var removedTask);
            if (wasTaskSuccessfullyRemoved)
            {
                if (isFaulted)
                {
                    var exceptionDetails = $"TaskManager task id: {removedTask.Id} failed, reason: {removedTask.Task.Exception}";
                    LogHelper.UpdateSimpleLog(exceptionDetails);
                }

                UnsubscribeItemEvents(removedTask);
                removedTask.DisposeTask();
            }
        }

        private static void UnsubscribeItemEvents(TaskWrapper taskWrapper)
        {
            taskWrapper.TaskCompleted -= ItemOnTaskCompleted;
        }

        public static void CancelAllTasks()
        {
            // Values returns a snapshot, so tasks that finish and are removed during the loop do
            // not disturb the enumeration.
            foreach (var item in TaskItems.Values)
            {
                item.Cancel();
            }
        }

        /// <summary>
        /// Stays true until FinishTask removes the last entry; that happens when a task completes,
        /// not when it is cancelled.
        /// </summary>
        public static bool IsAnyTaskRunning => TaskItems.Values.Any();
    }
}

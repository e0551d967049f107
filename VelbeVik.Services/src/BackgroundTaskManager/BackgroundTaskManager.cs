/*
 * Runs registered background tasks in an endless scheduling loop. Tasks sit in a static dictionary
 * keyed by the task type's name, so every manager instance shares them, and adding the same type
 * again replaces the earlier task. Start launches each task that is idle and due, then waits until
 * a launched task finishes, a task is added, or the next task falls due. One-off tasks are removed
 * as they launch, so each runs once.
 */
using VelbeVik.Services.Utilities.Messaging;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace VelbeVik.Services.BackgroundTaskManager
{
    public class BackgroundTaskManager : IBackgroundTaskManager
    {
        public BackgroundTaskManager(IMessenger messenger)
        {
            _messenger = messenger;
        }

        private static readonly ConcurrentDictionary<string, IBackgroundTask> Schedules = new ConcurrentDictionary<string, IBackgroundTask>();
        private readonly IMessenger _messenger;
        private readonly TimeSpan _maxBackgroundTaskTime = TimeSpan.FromSeconds(575);
        private CancellationTokenSource _cts = new CancellationTokenSource();

        public void Add<T>(Func<T> schedule) where T : IBackgroundTask
        {
            // The generic argument of the Func<T> type is T, so the key is the task type's name
            // whatever instance the factory returns.
            var key = schedule.GetType().GetGenericArguments()[0]?.Name;
            if (Schedules.ContainsKey(key))
            {
                Schedules.TryRemove(key, out IBackgroundTask t);
            }

            if (Schedules.TryAdd(key, schedule.Invoke()))
            {
                // Cancelling the current delay token wakes Start so the new task is considered at
                // once.
                _cts?.Cancel();
                _messenger.Send(MessageKeys.LongRunningTaskStarted, key);
            }
        }

        public void Clear()
        {
            Schedules.Clear();
        }

        public IBackgroundTask GetTask()
        {
            // Returns null when every task is running or none is registered.
            return Schedules.FirstOrDefault(task => !task.Value.IsRunning).Value;
        }

        public async Task Start()
        {
            while (true)
            {
                var taskToAwait = new List<Task>();

                foreach (var schedule in Schedules)
                {
                    // Don't start task if it's running or it's not the right time to execute it
                    if (schedule.Value.IsRunning || DateTime.Now - schedule.Value.ExecutedDateTime < schedule.Value.Interval)
                    {
                        continue;
                    }

                    if (!schedule.Value.IsPeriodic)
                    {
                        // Removing the task before starting it keeps a one-off task from starting
                        // twice.
                        if (Schedules.TryRemove(schedule.Key, out IBackgroundTask t))
                        {
                            taskToAwait.Add(t.StartTask());
                        }
                    }
                    else
                    {
                        taskToAwait.Add(schedule.Value.StartTask());
                    }
                }

                // Each cycle waits for the first task to finish, for Add to cancel the token, or
                // until the next task is due (at most 575 seconds), whichever comes first.
                _cts = new CancellationTokenSource();
                var wait = _maxBackgroundTaskTime;
                foreach (var schedule in Schedules.Where(s => !s.Value.IsRunning))
                {
                    // Example: with Interval 60 s and the last run 45 s ago, remaining is 15 s, so
                    // the loop wakes within 15 s; an overdue task gives a negative value, which is
                    // clamped to zero.
                    var remaining = schedule.Value.Interval - (DateTime.Now - schedule.Value.ExecutedDateTime);
                    if (remaining < wait)
                    {
                        wait = remaining < TimeSpan.Zero ? TimeSpan.Zero : remaining;
                    }
                }
                _cts.CancelAfter(wait);

                taskToAwait.Add(Task.Delay(Timeout.Infinite, _cts.Token));

                if (!taskToAwait.Any())
                {
                    continue;
                }

                // Only the first completion is awaited; other started tasks keep running and are
                // skipped in later cycles while they report IsRunning.
                await Task.WhenAny(taskToAwait);
            }
        }
    }
}

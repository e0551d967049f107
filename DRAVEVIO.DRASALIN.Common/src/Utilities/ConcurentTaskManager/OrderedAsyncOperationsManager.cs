using System;
using System.Collections.Generic;
using System.Linq;

namespace DRAVEVIO.DRASALIN.Common.Utilities.ConcurentTaskManager
{
    /// <summary>
    /// One step of an ordered list of operations, named by Key, that can be switched off for a run.
    /// </summary>
    public class ManagedAsyncAction<T>
    {
        public ManagedAsyncAction(T key, bool isEnabled, bool isBlocking)
        {
            Key = key;
            IsEnabled = isEnabled;
            IsBlocking = isBlocking;
        }

        public T Key { get; }

        public bool IsEnabled { get; set; }

        /// <summary>
        /// The step must finish before the next one starts.
        /// </summary>
        public bool IsBlocking { get; }
    }

    /// <summary>
    /// Keeps the steps in the order given and tells which of them are enabled.
    /// </summary>
    public class OrderedAsyncOperationsManager<T>
    {
        private readonly List<ManagedAsyncAction<T>> _actions;

        public OrderedAsyncOperationsManager(IEnumerable<ManagedAsyncAction<T>> actions)
        {
            _actions = actions.ToList();
        }

        public void EnableAllActions()
        {
            _actions.ForEach(action => action.IsEnabled = true);
        }

        public void DisableActionsWhere(Func<ManagedAsyncAction<T>, bool> predicate)
        {
            foreach (var action in _actions.Where(predicate))
            {
                action.IsEnabled = false;
            }
        }

        public IEnumerable<T> GetEnabledActionIdentifiers()
        {
            return _actions.Where(action => action.IsEnabled).Select(action => action.Key).ToList();
        }
    }
}

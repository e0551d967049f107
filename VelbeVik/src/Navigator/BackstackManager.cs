/*
 * Tracks navigation history in a main back stack and a separate modal stack; the main stack can be
 * snapshotted with CreateBackup and put back by RestoreFromBackup, which also empties the modal
 * stack.
 */
using System.Collections.Generic;
using VelbeVik.Services.Navigation;
using System.Linq;
using VelbeVik.Pages.Base;
using Xamarin.Forms.Internals;

namespace VelbeVik.Navigator
{
    public class BackstackManager
    {
        private Stack<NavigationHistoryElement> _backstack;
        private readonly Stack<NavigationHistoryElement> _modalStack;

        private Stack<NavigationHistoryElement> _backup;

        public BackstackManager()
        {
            _backstack = new Stack<NavigationHistoryElement>();
            _modalStack = new Stack<NavigationHistoryElement>();
        }

        public void CreateBackup()
        {
            // Building a Stack from another stack enumerates it top first, so the copy is
            // reversed: a back stack of A under B becomes B under A here.
            _backup = new Stack<NavigationHistoryElement>(_backstack);
        }

        public bool RestoreFromBackup()
        {
            // The modal stack is emptied whether or not a backup exists.
            _modalStack.Clear();

            if (_backup == null || !_backup.Any())
                return false;

            // Copying the reversed backup reverses it again, so B under A comes back as A under B,
            // the original order.
            _backstack = new Stack<NavigationHistoryElement>(_backup);
            _backup = null;

            return true;
        }

        public void Clear()
        {
            _backstack.Clear();
            _modalStack.Clear();
        }

        public void ClearModalStack()
        {
            _modalStack.Clear();
        }

        public NavigationHistoryElement Pop()
        {
            return _backstack.Count > 0 ? _backstack.Pop() : null;
        }

        public NavigationHistoryElement PopModal()
        {
            return _modalStack.Count > 0 ? _modalStack.Pop() : null;
        }

        public void Push(NavigationHistoryElement element)
        {
            _backstack.Push(element);
        }

        public void PushModal(NavigationHistoryElement element)
        {
            _modalStack.Push(element);
        }

        public NavigationHistoryElement Peek()
        {
            // Unlike Pop, this throws InvalidOperationException when the stack is empty.
            return _backstack.Peek();
        }

        public bool Contains(NavigationTypeKey navigationTypeKey)
        {
            return _backstack.Any(b => b?.NavigationTypeKey == navigationTypeKey);
        }

        /// <summary>
        /// Counts from the top starting at 1; IndexOf yields -1 when no element matches, so the
        /// result is 0.
        /// </summary>
        public int ElementPosition(NavigationTypeKey navigationTypeKey)
            => _backstack.IndexOf(e => e.NavigationTypeKey == navigationTypeKey) + 1;

        public bool IsModalStackEmpty => !_modalStack.Any();

        public IEnumerable<NavigationHistoryElement> Elements => _backstack.ToList();

        public int Count => _backstack.Count;

        public bool IsEmpty => !_backstack.Any();
    }
}

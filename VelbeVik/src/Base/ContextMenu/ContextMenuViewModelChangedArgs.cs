/*
 * Event data holding a new and an old IContextMenuViewModel, stored as the constructor receives
 * them, with no null checks on either.
 */
using System;

namespace VelbeVik.Base.ContextMenu
{
    public class ContextMenuViewModelChangedArgs : EventArgs
    {
        public ContextMenuViewModelChangedArgs(IContextMenuViewModel newViewModel, IContextMenuViewModel oldViewModel)
        {
            NewViewModel = newViewModel;
            OldViewModel = oldViewModel;
        }

        public IContextMenuViewModel NewViewModel { get; }
        public IContextMenuViewModel OldViewModel { get; }
    }
}

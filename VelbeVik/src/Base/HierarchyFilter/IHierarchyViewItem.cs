/*
 * View-side node of a selectable tree: it exposes a title, a root flag and child items, raises
 * events when its children or selection change, and supports toggling selection and expanding.
 */
using System;
using System.Collections.Generic;

namespace VelbeVik.Base.HierarchyFilter
{
    public interface IHierarchyViewItem
    {
        string Title { get; }
        bool IsSelected { get; set; }
        bool IsRoot { get; }
        IEnumerable<IHierarchyViewItem> ChildViewItems { get; }
        event EventHandler ChildViewItemsChanged;
        event EventHandler<bool> SelectionChanged;
        void ToggleSelection();
        void Expand();
    }
}

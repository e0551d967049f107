/*
 * Wraps one hierarchy filter item with its selection state and its child view items, and raises
 * events so that views can follow both. SetChildViewItems replaces the children and points each
 * child's Parent back at this item, so only items never handed in as children stay roots. Setting
 * IsSelected, directly or through ToggleSelection, raises SelectionChanged with the new value and
 * then SelectionFinished.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelbeVik.Base.HierarchyFilter
{
    /// <summary>
    /// View item of one hierarchy filter entry: wraps the item, holds the child entries and the
    /// selection, and tells listeners when the selection changes and when it is done.
    /// </summary>
    public class HierarchyViewItem<T> : IHierarchyViewItem where T : IHierarchyItem
    {
        private List<HierarchyViewItem<T>> _childViewItems = new List<HierarchyViewItem<T>>();
        private bool _isSelected;

        public HierarchyViewItem(T item)
        {
            Item = item;
        }

        public T Item { get; }

        public int Order { get; set; }

        public HierarchyViewItem<T> Parent { get; private set; }

        public string Title => Item.Title;

        public bool IsRoot => Parent == null;

        public IEnumerable<IHierarchyViewItem> ChildViewItems => _childViewItems;

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                // Assigning the value already held returns here, so neither event fires for a
                // repeated assignment.
                if (_isSelected == value)
                    return;

                _isSelected = value;
                SelectionChanged?.Invoke(this, value);
                SelectionFinished?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler ChildViewItemsChanged;
        public event EventHandler<bool> SelectionChanged;
        public event EventHandler SelectionFinished;

        public void SetChildViewItems(IEnumerable<HierarchyViewItem<T>> childViewItems)
        {
            // A null argument leaves an empty list; ToList copies the sequence, so a later change
            // to the caller's collection does not change the children.
            _childViewItems = childViewItems?.ToList() ?? new List<HierarchyViewItem<T>>();
            foreach (var child in _childViewItems)
                child.Parent = this;

            ChildViewItemsChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Toggling always changes the value, so it always raises both selection events.
        /// </summary>
        public void ToggleSelection() => IsSelected = !IsSelected;

        public void Expand()
        {
        }
    }
}

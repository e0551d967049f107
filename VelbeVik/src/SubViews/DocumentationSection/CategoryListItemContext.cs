/*
 * Holds one node of a category tree whose selection spreads down and up. Setting IsSelected on a
 * node sets the same value on every descendant through the same setter. Clearing it also clears
 * each selected ancestor in turn, through SetSelected, so the ancestors' other children keep their
 * state. Each changed node raises PropertyChanged for IsSelected, and the bound item listens for
 * it.
 */
using System.Collections.Generic;
using System.ComponentModel;
using VelbeVik.Services.Utilities;

namespace VelbeVik.SubViews.DocumentationSection
{
    /// <summary>
    /// One node of the documentation category tree bound to a CategoryListItem. Selecting a node
    /// selects its whole subtree; unselecting a node unselects the nodes above it.
    /// </summary>
    public class CategoryListItemContext : INotifyPropertyChanged
    {
        private bool _isSelected;
        /// <summary>
        /// Never null: the Elements setter turns null into an empty list, so the IsSelected loop
        /// can always run.
        /// </summary>
        private List<CategoryListItemContext> _elements = new List<CategoryListItemContext>();

        public event PropertyChangedEventHandler PropertyChanged;

        public string Title { get; set; }

        public CategoryListContentKey ContentKey { get; set; }

        public DelegateCommand ExcuteSearch { get; set; }

        public CategoryListItemContext Parent { get; set; }

        public bool ElementsAlreadyLoaded { get; set; }

        public List<CategoryListItemContext> Elements
        {
            get => _elements;
            set
            {
                _elements = value ?? new List<CategoryListItemContext>();
                RaisePropertyChanged(nameof(Elements));
            }
        }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                // Besides saving a redundant notification, this stops the recursion at children
                // that already hold the value.
                if (_isSelected == value)
                    return;

                SetSelected(value);

                foreach (var element in Elements)
                {
                    // This goes through the child's setter, so the whole subtree is changed depth
                    // first and each node raises its own notification.
                    element.IsSelected = value;
                }

                // Only runs when unselecting, and stops at the first ancestor that is already
                // unselected. Example: with A > B > C all selected, unselecting C clears B and
                // then A, while a selected sibling of C stays selected. Selecting C never selects
                // B, even when all of B's children end up selected.
                for (var parent = Parent; !value && parent != null && parent._isSelected; parent = parent.Parent)
                {
                    parent.SetSelected(false);
                }
            }
        }

        private void SetSelected(bool value)
        {
            _isSelected = value;
            RaisePropertyChanged(nameof(IsSelected));
        }

        private void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

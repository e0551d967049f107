/*
 * Keeps the list of selected view items for a list screen and turns selection changes into calls
 * on menu commands that the view supplies. Each view item created here receives this model's show,
 * add and remove commands, so taps and check toggles on an item come back to the actions below.
 * The first selected item shows the menu. Later changes refresh it with actions chosen for one or
 * many items, and emptying the selection hides it. While IsPerformingAction is true, item taps are
 * refused and check changes are reverted.
 */
using VelbeVik.Base.GenericViewModel;
using VelbeVik.Services.Utilities;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace VelbeVik.Base.ContextMenu
{
    /// <summary>
    /// Pairs a menu action with the command that runs it and a can-execute flag fixed at
    /// construction.
    /// </summary>
    public class MenuActionItem
    {
        public MenuActionItem(MenuAction action, DelegateCommand command, bool canExecute)
        {
            MenuAction = action;
            Command = command;
            CanExecute = canExecute;
        }

        public MenuAction MenuAction { get; }
        public DelegateCommand Command { get; }
        public bool CanExecute { get; }
    }

    public abstract class ContextMenuViewModel<TItem> : ViewModelBase where TItem : class
    {
        /// <summary>
        /// This guards only the read of IsPerformingAction in the selection actions; the rest of
        /// each action runs outside the lock.
        /// </summary>
        protected readonly object ContextMenuLock = new object();
        private bool _isPerformingAction;
        /// <summary>
        /// Records whether items were switched into selection mode, so AddToSelectedAction updates
        /// every item only on the first selection.
        /// </summary>
        private bool _selectionModeEnabled;

        protected ContextMenuViewModel()
        {
            // Taps are refused while an action is running; the IsPerformingAction setter asks this
            // command to re-query that predicate.
            ShowItemCommand = new DelegateCommand<ContextMenuViewItem<TItem>>(async viewItem => await SwitchShowItemAction(viewItem), _ => !IsPerformingAction);
            AddToSelectedCommand = new DelegateCommand<ContextMenuViewItem<TItem>>(AddToSelectedAction);
            RemoveFromSelectedCommand = new DelegateCommand<ContextMenuViewItem<TItem>>(RemoveFromSelectedAction);

            SelectedViewItems = new List<ContextMenuViewItem<TItem>>();

            SelectAllItemsCommand = new DelegateCommand(AddToSelectedAllItemsAction);
        }

        public IEnumerable<ContextMenuViewItem<TItem>> Items { get; protected set; } = new List<ContextMenuViewItem<TItem>>();

        public DelegateCommand SelectAllItemsCommand { get; protected set; }

        public DelegateCommand<VisualElement> ShowMoreContextMenuCommand { get; protected set; }
        public DelegateCommand<ContextMenuViewItem<TItem>> ShowItemCommand { get; protected set; }
        public DelegateCommand<ContextMenuViewItem<TItem>> AddToSelectedCommand { get; protected set; }

        public DelegateCommand<ContextMenuViewItem<TItem>> RemoveFromSelectedCommand { get; protected set; }

        /// <summary>
        /// The view supplies these three commands; the menu helpers skip any of them that is still
        /// null.
        /// </summary>
        public DelegateCommand<IEnumerable<MenuAction>> ShowMenuCommand { protected get; set; }

        public DelegateCommand HideMenuCommand { protected get; set; }
        public DelegateCommand<IEnumerable<MenuAction>> RefreshMenuCommand { private get; set; }

        public event EventHandler SelectionChanged;

        public bool IsAnySelected => SelectedViewItems.Any();

        public bool SelectedAllItems { get; private set; }

        /// <summary>
        /// Subclasses return true to make every item enter selection mode while anything is
        /// selected.
        /// </summary>
        protected virtual bool ShowSelectionMode => false;

        public virtual bool ShowSelectAllItemsButton() => Items?.Any() ?? false;


        public int SelectedItemsCount => SelectedViewItems.Count;

        public bool IsPerformingAction
        {
            get => _isPerformingAction;
            set
            {
                var oldValue = _isPerformingAction;
                _isPerformingAction = value;

                if (oldValue != _isPerformingAction)
                {
                    ShowItemCommand.ChangeCanExecute();
                }
            }
        }

        /// <summary>
        /// This is null unless exactly one item is selected.
        /// </summary>
        protected virtual ContextMenuViewItem<TItem> SelectedViewItem => IsSingleItemSelected ? SelectedViewItems[0] : null;

        protected abstract void PopulateViewItem(ContextMenuViewItem<TItem> viewItem, TItem item);

        protected abstract Task ShowItemAction(ContextMenuViewItem<TItem> viewItem);
        protected abstract IEnumerable<MenuAction> SingleItemActionSelector(TItem item);
        protected abstract IEnumerable<MenuAction> MultipleItemsActionSelector(IEnumerable<TItem> items);

        protected IList<ContextMenuViewItem<TItem>> SelectedViewItems { get; }

        protected virtual bool IsSingleItemSelected => SelectedViewItems.Count == 1;

        protected bool IsMultipleItemSelected => SelectedViewItems.Count > 1;

        public void UnselectAllItems()
        {
            // With nothing selected, it returns without raising SelectionChanged or hiding the
            // menu.
            if (!IsAnySelected)
                return;

            ClearMultiSelectItems();
            SelectedAllItems = false;

            if (ShowSelectionMode)
            {
                _selectionModeEnabled = false;
                foreach (var item in Items)
                {
                    item.SetSelectionMode(false);
                }
            }

            SelectionChanged?.Invoke(this, EventArgs.Empty);
            HideContextMenu();
        }

        protected void AddToSelectedAction(ContextMenuViewItem<TItem> viewItem)
        {
            lock (ContextMenuLock)
            {
                // While an action runs, the check the item just made is reverted and the selection
                // stays unchanged.
                if (IsPerformingAction)
                {
                    viewItem.UnCheck();
                    return;
                }
            }

            if (viewItem?.Item == null)
                return;

            viewItem.Check();

            SelectedViewItems.Add(viewItem);

            if (ShowSelectionMode && !_selectionModeEnabled)
            {
                _selectionModeEnabled = true;
                foreach (var item in Items)
                {
                    item.SetSelectionMode(true);
                }
            }

            // This counts every item, including those whose check button is disabled; for example,
            // with three items and two checked it stays false.
            SelectedAllItems = Items.All(item => item.IsChecked);

            SelectionChanged?.Invoke(this, EventArgs.Empty);

            // When the count has just reached one, the menu opens with single-item actions; with
            // more items it is refreshed with multiple-item actions.
            if (IsSingleItemSelected)
                ShowContextMenu();
            else
                RefreshContextMenu();
        }

        protected void AddToSelectedAllItemsAction()
        {
            // The select-all command toggles, so a second use clears the whole selection.
            if (SelectedAllItems)
            {
                UnselectAllItems();
                return;
            }

            // The list is rebuilt from scratch, so items that were already selected are not added
            // twice.
            SelectedViewItems.Clear();

            foreach (var viewItem in Items)
            {
                // Items whose check button is disabled are left out of the selection.
                if (!viewItem.IsCheckButtonEnabled)
                {
                    continue;
                }
                lock (ContextMenuLock)
                {
                    if (IsPerformingAction)
                    {
                        viewItem.UnCheck();
                        // This return ends the whole select-all operation, not just this item.
                        return;
                    }
                }

                if (viewItem.Item == null)
                    return;

                viewItem.Check();

                if (ShowSelectionMode)
                {
                    _selectionModeEnabled = true;
                    viewItem.SetSelectionMode(true);
                }

                SelectedViewItems.Add(viewItem);
            }

            // This is set even when disabled items were skipped, so the next use of the command
            // unselects everything.
            SelectedAllItems = true;

            SelectionChanged?.Invoke(this, EventArgs.Empty);

            // If only one item was checkable, the single-item menu is shown.
            if (IsSingleItemSelected)
                ShowContextMenu();
            else
                RefreshContextMenu();
        }

        protected void RemoveFromSelectedAction(ContextMenuViewItem<TItem> viewItem)
        {
            lock (ContextMenuLock)
            {
                if (IsPerformingAction)
                {
                    // Reverses the uncheck the item just made while an action runs.
                    viewItem.Check();
                    return;
                }
            }

            if (viewItem == null)
                return;

            viewItem.UnCheck();

            SelectedViewItems.Remove(viewItem);

            // Removing any item means that not all items are selected anymore.
            SelectedAllItems = false;

            SelectionChanged?.Invoke(this, EventArgs.Empty);

            // Remaining selections only need the action set recomputed; for example, going from
            // three items to two refreshes with multiple-item actions, and going from two to one
            // refreshes with single-item actions.
            if (IsAnySelected)
            {
                RefreshContextMenu();
                return;
            }

            // The last item was removed, so selection mode is turned off on all items before the
            // menu is hidden.
            if (ShowSelectionMode)
            {
                _selectionModeEnabled = false;
                foreach (var item in Items)
                {
                    item.SetSelectionMode(false);
                }
            }

            HideContextMenu();
        }

        protected virtual async Task SwitchShowItemAction(ContextMenuViewItem<TItem> viewItem)
        {
            lock (ContextMenuLock)
            {
                if (IsPerformingAction)
                    return;
            }

            // Once anything is selected, a tap on a checkable item toggles its selection instead
            // of opening it; with nothing selected, or on an item whose check button is disabled,
            // the tap opens the item.
            if (SelectedViewItems.Any() && viewItem.IsCheckButtonEnabled)
            {
                // Matches by reference against the selected list.
                var item = SelectedViewItems.SingleOrDefault(x => x == viewItem);

                if (item == null)
                {
                    AddToSelectedAction(viewItem);
                }
                else
                {
                    RemoveFromSelectedAction(item);
                }
            }
            else
            {
                await ShowItemAction(viewItem);
            }
        }

        protected virtual ContextMenuViewItem<TItem> CreateViewItem(TItem item)
        {
            // Commands are bound before PopulateViewItem runs, so the subclass receives an item
            // that can already call back into this model.
            var viewItem = new ContextMenuViewItem<TItem>(item);
            BindViewItemCommands(viewItem);
            PopulateViewItem(viewItem, item);
            return viewItem;
        }

        protected void BindViewItemCommands(ContextMenuViewItem<TItem> viewItem)
        {
            viewItem.ShowItemCommand = ShowItemCommand;
            viewItem.AddToSelectedCommand = AddToSelectedCommand;
            viewItem.RemoveFromSelectedCommand = RemoveFromSelectedCommand;
        }

        public IEnumerable<MenuAction> SelectMenuActions()
        {
            if (IsSingleItemSelected)
            {
                // SelectedViewItem is non-null here because exactly one item is selected.
                return SingleItemActionSelector(SelectedViewItem.Item);
            }
            if (IsMultipleItemSelected)
            {
                return MultipleItemsActionSelector(SelectedViewItems.Select(x => x.Item));
            }
            // With no selection, the menu gets an empty action list.
            return Enumerable.Empty<MenuAction>();
        }

        protected void ShowContextMenu()
        {
            var actions = SelectMenuActions();
            ShowMenuCommand?.Execute(actions);
        }


        private void HideContextMenu()
        {
            HideMenuCommand?.Execute(null);
        }

        private void RefreshContextMenu()
        {
            var actions = SelectMenuActions();
            RefreshMenuCommand?.Execute(actions);
        }


        private void ClearMultiSelectItems()
        {
            // Each item is unchecked before the list is cleared, so each one raises its own
            // CheckingChanged.
            foreach (var viewItem in SelectedViewItems)
            {
                viewItem.UnCheck();
            }

            SelectedViewItems.Clear();
        }

        /// <summary>
        /// Calls to this method are kept only in builds that define the DEBUG symbol.
        /// </summary>
        [Conditional("DEBUG")]
        private void DebugDisplay()
        {
            foreach (var item in SelectedViewItems)
            {
                Debug.WriteLine($"{item}{Environment.NewLine}");
            }
        }
    }
}

/*
 * Backs an Android contextual action bar with a list of Xamarin.Forms MenuItems. Each item is
 * added with its list index as its item id. A click maps back by index, runs the item's Command
 * with its parameter, and raises ItemClicked. Assigning MenuItems marks the menu dirty, so the
 * next OnPrepareActionMode clears and rebuilds it. The callback disposes itself when the action
 * mode is destroyed.
 */
using System;
using System.Collections.Generic;
using Android.Views;
using MenuItem = Xamarin.Forms.MenuItem;

namespace VelbeVik.Droid.Helpers
{
    public class ActionModeCallback : Java.Lang.Object, ActionMode.ICallback
    {
        private IList<MenuItem> _menuItems;
        private bool _menuItemsChanged;
        public event EventHandler ItemClicked;

        public IList<MenuItem> MenuItems
        {
            get
            {
                return _menuItems;
            }
            set
            {
                _menuItems = value;
                _menuItemsChanged = true;
            }
        }

        public bool OnActionItemClicked(ActionMode mode, IMenuItem item)
        {
            var selected = MenuItems[item.ItemId];
            if (selected.Command != null)
            {
                selected.Command.Execute(selected.CommandParameter);
            }

            ItemClicked?.Invoke(this, EventArgs.Empty);

            return true;
        }

        public bool OnCreateActionMode(ActionMode mode, IMenu menu)
        {
            _menuItemsChanged = false;
            CreateActionMode(menu);
            return true;
        }

        private void CreateActionMode(IMenu menu)
        {
            for (int i = 0; i < MenuItems.Count; i++)
            {
                // The index is both the id used by OnActionItemClicked and the display order.
                // Every item is forced into the bar rather than an overflow menu.
                menu.Add(0, i, i, MenuItems[i].Text).SetShowAsAction(ShowAsAction.Always);
            }
        }

        public void OnDestroyActionMode(ActionMode mode)
        {
            Dispose();
        }

        public bool OnPrepareActionMode(ActionMode mode, IMenu menu)
        {
            if (_menuItemsChanged)
            {
                _menuItemsChanged = false;
                menu.Clear();
                CreateActionMode(menu);
                return true;
            }
            // Returning false tells Android the menu was not changed.
            return false;
        }
    }
}

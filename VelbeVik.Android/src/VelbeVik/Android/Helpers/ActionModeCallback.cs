/*
 * Builds an Android contextual action bar whose buttons come from a list of Xamarin.Forms
 * MenuItems. Each item's list index becomes its Android menu item id, so a click finds the item
 * again, runs its Command and then raises ItemClicked. Assigning MenuItems marks the menu for a
 * rebuild, which the next prepare pass applies.
 */
using System;
using System.Collections.Generic;
using Android.Views;
using Java.Lang;
using Xamarin.Forms;

namespace VelbeVik.Android.Helpers
{
    public class ActionModeCallback : Java.Lang.Object, ActionMode.ICallback
    {
        private IList<MenuItem> _menuItems;
        private bool _menuItemsChanged;

        public IList<MenuItem> MenuItems
        {
            get => this._menuItems;
            set
            {
                this._menuItems = value;
                this._menuItemsChanged = true;
            }
        }
        
        public event EventHandler ItemClicked;

        public bool OnActionItemClicked(ActionMode mode, IMenuItem item)
        {
            // ItemId is the index given in CreateActionMode, so the third item added has id 2 and
            // maps back to MenuItems[2].
            var command = this.MenuItems[item.ItemId];
            command.Command?.Execute(command.CommandParameter);
            this.ItemClicked?.Invoke(this, EventArgs.Empty);

            return true;
        }

        public bool OnCreateActionMode(ActionMode mode, IMenu menu)
        {
            // Creation builds from the current list, so any pending change flag is already
            // covered.
            this._menuItemsChanged = false;
            this.CreateActionMode(menu);
            return true;
        }

        private void CreateActionMode(IMenu menu)
        {
            for (int i = 0; i < this.MenuItems.Count; i++)
            {
                // Group 0, with id and order both set to i, keeps the buttons in list order and
                // always shows them as action buttons rather than in an overflow menu.
                menu.Add(0, i, i, this.MenuItems[i].Text)
                    .SetShowAsAction(ShowAsAction.Always);
            }
        }

        public void OnDestroyActionMode(ActionMode mode)
        {
            // Releases this callback's Java peer once the action mode ends.
            base.Dispose();
        }

        public bool OnPrepareActionMode(ActionMode mode, IMenu menu)
        {
            // Returning true tells Android the menu was rebuilt; false means MenuItems has not
            // been reassigned since the last build.
            if (this._menuItemsChanged)
            {
                this._menuItemsChanged = false;
                menu.Clear();
                this.CreateActionMode(menu);

                return true;
            }

            return false;
        }
    }
}

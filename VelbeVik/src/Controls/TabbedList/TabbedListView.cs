/*
 * A list view that clears the selection after each tap on an item and keeps a current tab number,
 * which SwitchTab updates before raising TabChanging with the new tab and then TabChanged.
 */
using System;
using Xamarin.Forms;
using EventArgs = System.EventArgs;

namespace VelbeVik.Controls.TabbedList
{
    public class TabbedListView : ListView
    {
        public TabbedListView(ListViewCachingStrategy cachingStrategy) : base(cachingStrategy)
        {
            ItemTapped += TabbedListView_ItemTapped;
        }

        private void TabbedListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item == null) return;

            ((ListView) sender).SelectedItem = null;
        }

        public event EventHandler<int> TabChanging;

        public event EventHandler TabChanged;

        public int CurrentTab { get; private set; }

        public void SwitchTab(int selectedTab)
        {
            CurrentTab = selectedTab;

            TabChanging?.Invoke(this, selectedTab);
            TabChanged?.Invoke(this, EventArgs.Empty);
        }

        public void Cleanup()
        {
            // Dropping both handler lists releases every subscriber, including the handlers added
            // by the cells.
            TabChanging = null;
            TabChanged = null;
        }
    }
}

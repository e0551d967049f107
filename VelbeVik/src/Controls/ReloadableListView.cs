/*
 * A transparent ListView with pull-to-refresh turned off. ReloadSource raises Reloading before it
 * swaps ItemsSource, so subscribers act while the old items are still bound.
 */
using System;
using System.Collections;
using Xamarin.Forms;

namespace VelbeVik.Controls
{
    public class ReloadableListView : ListView
    {
        public ReloadableListView(ListViewCachingStrategy cachingStrategy) : base(cachingStrategy)
        {
            BackgroundColor = Color.Transparent;
            RefreshAllowed = false;
        }

        public void ReloadSource(IEnumerable newSource)
        {
            Reloading?.Invoke(this, EventArgs.Empty);
            ItemsSource = newSource;
        }

        public event EventHandler Reloading;
    }
}

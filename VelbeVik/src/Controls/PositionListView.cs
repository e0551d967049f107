/*
 * A transparent ListView with pull-to-refresh disabled. It holds an item to restore a scroll
 * position to, and an event that outside code raises through InvokeSizeChanged.
 */
using System;
using Xamarin.Forms;

namespace VelbeVik.Controls
{
    public class PositionListView : ListView
    {
        public PositionListView() : base()
        {
            BackgroundColor = Color.Transparent;
            RefreshAllowed = false;
        }

        public PositionListView(ListViewCachingStrategy strategy) : base(strategy)
        {
            BackgroundColor = Color.Transparent;
            RefreshAllowed = false;
        }


        public object ScrollPositionItem { get; set; }

        public event EventHandler SizeChangedEvent;

        public void InvokeSizeChanged()
        {
            // The event is raised with null event args, so handlers must not read them.
            SizeChangedEvent?.Invoke(this, null);
        }

        public bool IsItemClickEnabled { get; set; } = true;
    }
}

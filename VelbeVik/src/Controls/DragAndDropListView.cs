/*
 * A transparent ListView that can scroll a given item index into view. A list source is indexed
 * directly with a bounds check. Any other enumerable source is walked until the index is reached.
 * Negative, out-of-range or null-source requests do nothing.
 */
using VelbeVik.Services.Utilities;
using System;
using System.Collections;
using System.Collections.Generic;
using Xamarin.Forms;

namespace VelbeVik.Controls
{
    public class DragAndDropListView : ListView
    {
        public DragAndDropListView(ListViewCachingStrategy cachingStrategy) : base(cachingStrategy)
        {
            BackgroundColor = Color.Transparent;
        }

        public bool DragDropEnabled { get; set; } = true;

        public DelegateCommand ReorderItemsCommand { get; set; }

        public void ScrollToItemAtIndex(int itemIndex)
        {
            if (itemIndex < 0)
            {
                return;
            }

            // An IList source takes the indexed overload. Other enumerables fall through to the
            // walking overload below.
            IList collection = ItemsSource as IList;

            if (collection != null)
            {
                ScrollToItemAtIndexInternal(collection, itemIndex);
            }
            else if (ItemsSource != null)
            {
                ScrollToItemAtIndexInternal(ItemsSource, itemIndex);
            }
        }

        private void ScrollToItemAtIndexInternal(IEnumerable itemsSource, int itemIndex)
        {
            int index = 0;

            // The walk is linear in the index. If the source ends before reaching it, no scroll
            // happens.
            foreach (var item in itemsSource)
            {
                if (index == itemIndex)
                {
                    ScrollTo(item, ScrollToPosition.MakeVisible, true);
                    return;
                }

                index++;
            }
        }

        private void ScrollToItemAtIndexInternal(IList list, int itemIndex)
        {
            if (itemIndex < list.Count)
            {
                ScrollTo(list[itemIndex], ScrollToPosition.MakeVisible, true);
            }
        }
    }
}

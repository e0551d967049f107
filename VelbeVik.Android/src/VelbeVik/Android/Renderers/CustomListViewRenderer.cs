/*
 * Extends the Forms list view renderer for the sticky-header side list so that a long press on a
 * cell with context actions opens an Android action mode menu built from those actions. The
 * renderer keeps the current callback, the open action mode and the observed action collection. A
 * long press closes any open menu, rebinds to the cell's collection, builds a new callback and
 * starts the mode. Changes to that collection refresh or close the menu, and clicking an item,
 * detaching the view or disposing the renderer closes it. It can also hide the vertical scroll bar
 * and attach a listener that turns the list on or off depending on scroll position.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using VelbeVik.Android.Helpers;
using VelbeVik.Android.Renderers;
using VelbeVik.Controls.StickyHeader;
using VelbeVik.SubViews.Products;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ListView = Xamarin.Forms.ListView;

[assembly: ExportRenderer(typeof(StickyHeaderSideList), typeof(CustomListViewRenderer))]
namespace VelbeVik.Android.Renderers
{
    public class CustomListViewRenderer : ListViewRenderer
    {
        /// <summary>
        /// Rebuilt on each long press; its ItemClicked handler is removed before it is replaced so
        /// the old callback no longer reaches this renderer.
        /// </summary>
        private ActionModeCallback _callback;
        private ActionMode _contextMenu;
        /// <summary>
        /// Action collection of the cell whose menu is open; CloseContextAction unsubscribes from
        /// it but keeps the reference.
        /// </summary>
        private ObservableCollection<MenuItem> _menuItems;

        public CustomListViewRenderer(Context context) : base(context)
        {
            InputTransparent = false;
        }

        public CustomListViewRenderer(IntPtr javaReference, JniHandleOwnership transfer)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<ListView> e)
        {
            base.OnElementChanged(e);

            if (Control == null)
                return;

            // Handlers are attached only for the first element, so re-targeting the renderer to a
            // new element does not subscribe them twice.
            if (e.OldElement == null)
            {
                Control.ItemLongClick += OnLongClick;
                Control.ViewDetachedFromWindow += OnViewDetached;
            }

            if (e.NewElement is StickyHeaderSideList sideList && sideList.HideScrollBar)
                Control.VerticalScrollBarEnabled = false;

            if (e.NewElement is HorizontalConnectListView horizontalList && horizontalList.Orientation == ScrollOrientation.Horizontal)
                Control.SetOnScrollListener(new ScrollListener());
        }

        private void OnViewDetached(object sender, ViewDetachedFromWindowEventArgs e)
        {
            CloseContextAction();
        }

        protected virtual void OnLongClick(object sender, AdapterView.ItemLongClickEventArgs args)
        {
            var context = Context as Activity;
            if (context == null)
                return;

            // Long-pressing selectable text copies that text to the clipboard; the returned task
            // is not awaited.
            if (args.View is TextView textView && textView.IsTextSelectable)
            {
                Clipboard.SetTextAsync(textView.Text);
            }

            var renderer = args.View as LongPressButtonRenderer;
            // Only a LongPressButtonRenderer whose element sits directly in a ViewCell with
            // context actions opens a menu.
            if (!(renderer?.Element?.Parent is ViewCell viewCell) || !viewCell.HasContextActions)
                return;
            // Closing first finishes any menu that is still open and drops its collection
            // subscription before the new collection is bound.
            CloseContextAction();
            BindToCollectionChanged(viewCell.ContextActions);

            SetUpCallback();
            _contextMenu = context.StartActionMode(_callback);
        }
        private void SetUpCallback()
        {
            if (_callback != null)
                _callback.ItemClicked -= OnMenuItemClicked;

            _callback = new ActionModeCallback();
            _callback.ItemClicked += OnMenuItemClicked;
            _callback.MenuItems = _menuItems;
        }

        private void BindToCollectionChanged(IEnumerable<MenuItem> menuItems)
        {
            if (!(menuItems is ObservableCollection<MenuItem> list))
                return;

            if (_menuItems != null)
                _menuItems.CollectionChanged -= MenuItemsChanged;

            _menuItems = list;
            _menuItems.CollectionChanged += MenuItemsChanged;
        }

        private void MenuItemsChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            // An emptied collection closes the menu; otherwise the callback gets the list again
            // and Invalidate makes the action mode rebuild its items.
            if (_menuItems.Count == 0)
            {
                CloseContextAction();
                return;
            }

            _callback.MenuItems = _menuItems;
            _contextMenu.Invalidate();
        }

        private void OnMenuItemClicked(object sender, EventArgs eventArgs)
        {
            CloseContextAction();
        }

        private void CloseContextAction()
        {
            if (_menuItems != null)
                _menuItems.CollectionChanged -= MenuItemsChanged;

            if (_contextMenu == null)
                return;

            _contextMenu.Finish();
            _contextMenu.Dispose();
            _contextMenu = null;
        }

        protected override void Dispose(bool disposing)
        {
            if (Control != null)
            {
                Control.ViewDetachedFromWindow -= OnViewDetached;
                Control.ItemLongClick -= OnLongClick;
            }

            if (_callback != null)
                _callback.ItemClicked -= OnMenuItemClicked;

            CloseContextAction();
            _menuItems = null;

            base.Dispose(disposing);
        }

        private class ScrollListener : Java.Lang.Object, AbsListView.IOnScrollListener
        {
            public void OnScroll(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount)
            {
                // With 20 items, 5 visible and a first index of 15, 15 + 5 equals 20, so the list
                // is disabled; it is also disabled at the top (index 0) and enabled anywhere in
                // between.
                if (firstVisibleItem + visibleItemCount == totalItemCount || firstVisibleItem == 0)
                    view.Enabled = false;
                else
                    view.Enabled = true;
            }

            public void OnScrollStateChanged(AbsListView view, ScrollState scrollState)
            {
            }
        }
    }
}

/*
 * Binds the cell's DocumentationListItemButton to the item wrapped in the context-menu binding
 * context, copying its internal, offline and updated flags and subscribing to the item's
 * image-loaded and status-reloaded events. Binding runs on appearing and on every binding-context
 * change, and each bind first detaches the previously recorded item. Status reloads refresh the
 * offline and updated flags on the button.
 */
using System;
using VelbeVik.Base.ContextMenu;
using VelbeVik.Base.DocumentStatusContextMenu;
using VelbeVik.Resources;
using VelbeVik.SubViews.DocumentationSection;
using Xamarin.Forms;

namespace VelbeVik.Controls.DocumentationSection
{
    public class DocumentationListCell : DocumentStatusContextMenuCell<DocumentationListItem>
    {
        /// <summary>
        /// The item whose events are currently subscribed, kept so UnbindItem can detach from it
        /// after BindingContext already points elsewhere. Null while nothing is bound.
        /// </summary>
        private DocumentationListItem _boundItem;

        public DocumentationListCell() : base(new DocumentationListItemButton())
        {
        }

        /// <summary>
        /// Rebinds on appearing because OnDisappearing unsubscribes. Any earlier subscription is
        /// removed before binding, so handlers are attached only once.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            BindToContext();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            BindToContext();
        }

        private void BindToContext() 
        {
            // Unbinding comes before the type checks, so a context that is not a wrapper item
            // still leaves the cell detached from its old item.
            UnbindItem();

            if (!(BindingContext is ContextMenuViewItem<DocumentationListItem> context))
            {
                return;
            }

            if (!(CellButton is DocumentationListItemButton button))
            {
                return;
            }

            button.BindingContext = context.Item;
            button.IsInternal = context.Item.DocumentItem.IsInternal;
            button.IsAvailableOffline = context.Item.IsAvailableOffline;
            button.IsUpdated = context.Item.IsUpdated;

            context.Item.ImageLoaded += button.ContextOnImageLoaded;
            context.Item.StatusReloaded += ItemOnStatusReloaded;
            _boundItem = context.Item;
        }

        private void UnbindItem()
        {
            if (_boundItem == null)
            {
                return;
            }

            if (CellButton is DocumentationListItemButton button)
            {
                // The image handler is removed only while the button has the expected type, but
                // the status handler is removed in every case.
                _boundItem.ImageLoaded -= button.ContextOnImageLoaded;
            }

            _boundItem.StatusReloaded -= ItemOnStatusReloaded;
            _boundItem = null;
        }

        private void ItemOnStatusReloaded(object sender, EventArgs e)
        {
            // The flags are read from the current binding context at reload time, not from the
            // sender.
            if (!(BindingContext is ContextMenuViewItem<DocumentationListItem> context))
            {
                return;
            }

            if (!(CellButton is DocumentationListItemButton button))
            {
                return;
            }
            
            // StatusReloaded may be raised off the UI thread, so the button is updated on the main
            // thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                button.IsAvailableOffline = context.Item.IsAvailableOffline;
                button.IsUpdated = context.Item.IsUpdated;
            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            
            // When either check fails, UnbindItem is not reached, so the last bound item's
            // handlers stay attached until the next bind.
            if (!(BindingContext is ContextMenuViewItem<DocumentationListItem> context))
            {
                return;
            }

            if (!(CellButton is DocumentationListItemButton button))
            {
                return;
            }
            
            // This detaches from the item that was last bound.
            UnbindItem();
        }

        public bool IsSelectionModeEnabled => CheckButton.IsSelectionModeEnabled;
    }
}

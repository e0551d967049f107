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
        public DocumentationListCell() : base(new DocumentationListItemButton())
        {
        }

        /// <summary>
        /// Rebinds on appearing because OnDisappearing unsubscribes. Each appearance after a
        /// binding change subscribes again, so handlers can be attached more than once.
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
        }

        private void ItemOnStatusReloaded(object sender, EventArgs e)
        {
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
            
            if (!(BindingContext is ContextMenuViewItem<DocumentationListItem> context))
            {
                return;
            }

            if (!(CellButton is DocumentationListItemButton button))
            {
                return;
            }
            
            // This detaches from the current context only. Handlers attached to a previous
            // BindingContext stay subscribed.
            context.Item.ImageLoaded -= button.ContextOnImageLoaded;
            context.Item.StatusReloaded -= ItemOnStatusReloaded;
        }

        public bool IsSelectionModeEnabled => CheckButton.IsSelectionModeEnabled;
    }
}

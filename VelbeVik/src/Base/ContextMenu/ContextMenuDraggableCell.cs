/*
 * Binds a ContextMenuViewItem to a ContextMenuCellButton inside a draggable cell, following the
 * same pattern as ContextMenuCell but without the selection-mode disabled-text colour. Values are
 * copied when the binding context changes, and the item's six change events then push later
 * updates. UWP subscribes at binding time; other platforms subscribe in OnAppearing and
 * unsubscribe in OnDisappearing.
 */
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Controls.Other;
using Xamarin.Forms;

namespace VelbeVik.Base.ContextMenu
{
    public class ContextMenuDraggableCell<TItem> : ContextMenuDraggableCellBase<TItem>
        where TItem : class
    {
        /// <summary>
        /// Serves as the cell's View, as the base's viewButton and, through its MultiselectButton,
        /// as the check button.
        /// </summary>
        protected readonly ContextMenuCellButton CellButton;

        public ContextMenuDraggableCell()
            : this(new ContextMenuCellButton())
        {
        }

        public ContextMenuDraggableCell(ContextMenuCellButton contextMenuCellButton)
        {
            CellButton = contextMenuCellButton;
            viewButton = CellButton;
            View = CellButton;
        }

        protected override ICheckButton CheckButton => CellButton.CheckButton;

        /// <summary>
        /// Copies all displayed values at once. Unlike ContextMenuCell, it leaves DisabledTextColor
        /// untouched.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            var context = BindingContext as ContextMenuViewItem<TItem>;
            if (context == null)
            {
                return;
            }

            CellButton.Text = context.Text;
            CellButton.SubText = context.SubText;
            CellButton.Icon = context.Icon;
            CellButton.Command = context.ItemClickCommand;
            CellButton.IconEnabled = context.IsIconEnabled;
            CellButton.IsAvailableOffline = context.IsAvailableOffline;
            CellButton.IsUpdated = context.IsUpdated;

            // On UWP this is the only place the events are hooked, since OnAppearing and
            // OnDisappearing return early there.
            if (Device.RuntimePlatform == Device.UWP)
            {
                Subscribe(context);
            }
        }

        /// <summary>
        /// Handlers take values from the current binding context, not from the sender, and return
        /// without change if it is not a ContextMenuViewItem.
        /// </summary>
        private void OnTextChanged(object sender, System.EventArgs e)
        {
            var context = BindingContext as ContextMenuViewItem<TItem>;
            if (context == null)
            {
                return;
            }

            CellButton.Text = context.Text;
        }

        private void OnSubTextChanged(object sender, System.EventArgs e)
        {
            var context = BindingContext as ContextMenuViewItem<TItem>;
            if (context == null)
            {
                return;
            }

            CellButton.SubText = context.SubText;
        }

        private void OnIconChanged(object sender, System.EventArgs e)
        {
            var context = BindingContext as ContextMenuViewItem<TItem>;
            if (context == null)
            {
                return;
            }

            CellButton.Icon = context.Icon;
        }

        private void OnIconEnabledChanged(object sender, System.EventArgs e)
        {
            var context = BindingContext as ContextMenuViewItem<TItem>;
            if (context == null)
            {
                return;
            }

            CellButton.IconEnabled = context.IsIconEnabled;
        }

        private void OnIsAvailableOfflineChanged(object sender, System.EventArgs e)
        {
            var context = BindingContext as ContextMenuViewItem<TItem>;
            if (context == null)
            {
                return;
            }

            CellButton.IsAvailableOffline = context.IsAvailableOffline;
        }

        private void OnIsUpdatedChanged(object sender, System.EventArgs e)
        {
            var context = BindingContext as ContextMenuViewItem<TItem>;
            if (context == null)
            {
                return;
            }

            CellButton.IsUpdated = context.IsUpdated;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (Device.RuntimePlatform == Device.UWP)
            {
                return;
            }

            // Off UWP the subscription lasts only while the cell is on screen.
            var context = BindingContext as ContextMenuViewItem<TItem>;
            if (context != null)
            {
                Subscribe(context);
            }
        }

        /// <summary>
        /// Unhooks the events hooked in OnAppearing, so a hidden cell stops reacting to item
        /// changes.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (Device.RuntimePlatform == Device.UWP)
            {
                return;
            }

            var context = BindingContext as ContextMenuViewItem<TItem>;
            if (context != null)
            {
                UnSubscribe(context);
            }
        }

        /// <summary>
        /// Each event is unhooked before being hooked, so calling this twice still leaves a single
        /// handler per event.
        /// </summary>
        private void Subscribe(ContextMenuViewItem<TItem> context)
        {
            context.TextChanged -= OnTextChanged;
            context.TextChanged += OnTextChanged;
            context.SubTextChanged -= OnSubTextChanged;
            context.SubTextChanged += OnSubTextChanged;
            context.IconChanged -= OnIconChanged;
            context.IconChanged += OnIconChanged;
            context.IconEnabledChanged -= OnIconEnabledChanged;
            context.IconEnabledChanged += OnIconEnabledChanged;
            context.IsAvailableOfflineChanged -= OnIsAvailableOfflineChanged;
            context.IsAvailableOfflineChanged += OnIsAvailableOfflineChanged;
            context.IsUpdatedChanged -= OnIsUpdatedChanged;
            context.IsUpdatedChanged += OnIsUpdatedChanged;
        }

        /// <summary>
        /// Mirrors Subscribe. Unhooking a handler that is not attached does nothing.
        /// </summary>
        private void UnSubscribe(ContextMenuViewItem<TItem> context)
        {
            context.TextChanged -= OnTextChanged;
            context.SubTextChanged -= OnSubTextChanged;
            context.IconChanged -= OnIconChanged;
            context.IconEnabledChanged -= OnIconEnabledChanged;
            context.IsAvailableOfflineChanged -= OnIsAvailableOfflineChanged;
            context.IsUpdatedChanged -= OnIsUpdatedChanged;
        }
    }
}

/*
 * Provides the list cell for context-menu items and the controls it uses. When its binding context
 * changes, ContextMenuCell copies a ContextMenuViewItem's text, icon and flags into a
 * ContextMenuCellButton, then keeps them current through the item's change events.
 * ContextMenuCellBaseImpl does the same for the check state, reaching the check button through a
 * getter. On UWP the events are hooked at binding time; elsewhere they are hooked between
 * OnAppearing and OnDisappearing. ContextMenuCellButton places a MultiselectButton, which acts as
 * both icon and check button, beside the title and subtitle labels.
 */
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Controls.Other;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;

namespace VelbeVik.Base.ContextMenu
{
    public class ContextMenuCell<TItem> : ContextMenuCellBase<TItem>
        where TItem : class
    {
        /// <summary>
        /// The single view of the cell. It is also handed to the base as viewButton, and its
        /// MultiselectButton serves as the check button.
        /// </summary>
        protected readonly ContextMenuCellButton CellButton;

        public ContextMenuCell()
            : this(new ContextMenuCellButton())
        {
        }

        public ContextMenuCell(ContextMenuCellButton cellButton)
        {
            CellButton = cellButton;
            viewButton = CellButton;
            View = CellButton;
        }

        protected override ICheckButton CheckButton => CellButton.CheckButton;

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            var context = BindingContext as ContextMenuViewItem<TItem>;
            if (context == null)
            {
                return;
            }

            // In selection mode the disabled text colour equals the normal one, so the text does
            // not look greyed out while the cell is disabled. Otherwise the default colour
            // applies.
            CellButton.DisabledTextColor = context.IsSelectionModeEnabled
                ? CellButton.TextColor
                : Color.Default;

            CellButton.Text = context.Text;
            CellButton.SubText = context.SubText;
            CellButton.Icon = context.Icon;
            CellButton.Command = context.ItemClickCommand;
            CellButton.IsAvailableOffline = context.IsAvailableOffline;
            CellButton.IsUpdated = context.IsUpdated;
            CellButton.IconEnabled = context.IsIconEnabled;

            // On UWP, hooking happens here on every rebinding, because OnAppearing and
            // OnDisappearing return early on that platform.
            if (Device.RuntimePlatform == Device.UWP)
            {
                Subscribe(context);
            }
        }

        /// <summary>
        /// Each handler rereads the current binding context instead of using the sender. It does
        /// nothing once the context is no longer a ContextMenuViewItem of this type.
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

        /// <summary>
        /// Off UWP the cell listens only while visible: it subscribes here and unsubscribes in
        /// OnDisappearing.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (Device.RuntimePlatform == Device.UWP)
            {
                return;
            }

            var context = BindingContext as ContextMenuViewItem<TItem>;
            if (context != null)
            {
                Subscribe(context);
            }
        }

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
        /// Removing before adding keeps exactly one handler per event however often this runs,
        /// since removing a handler that is not attached does nothing.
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
        /// Removes the same six handlers that Subscribe adds.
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

    /// <summary>
    /// Shared check-button binding. It copies IsChecked, IsCheckButtonEnabled,
    /// IsSelectionModeEnabled and CheckCommand to whatever check button the getter returns, then
    /// follows the item's matching change events.
    /// </summary>
    internal class ContextMenuCellBaseImpl<TItem>
        where TItem : class
    {
        /// <summary>
        /// The getter is evaluated on every access rather than once, so the button it returns can
        /// change or be null. Every member checks for null before using it.
        /// </summary>
        private readonly System.Func<ICheckButton> _checkButtonGetter;

        internal ContextMenuCellBaseImpl(System.Func<ICheckButton> checkButtonGetter)
        {
            _checkButtonGetter = checkButtonGetter;
        }

        private ICheckButton CheckButton => _checkButtonGetter();

        /// <summary>
        /// Copies the current check state, then hooks the change events only on UWP. Other
        /// platforms rely on Subscribe and Unsubscribe for that.
        /// </summary>
        public void BindToContext(ContextMenuViewItem<TItem> context)
        {
            if (CheckButton != null)
            {
                CheckButton.IsChecked = context.IsChecked;
                CheckButton.IsCheckingEnabled = context.IsCheckButtonEnabled;
                CheckButton.IsSelectionModeEnabled = context.IsSelectionModeEnabled;
                CheckButton.CheckCommand = context.CheckCommand;
            }

            if (Device.RuntimePlatform == Device.UWP)
            {
                context.CheckingChanged -= OnCheckingChanged;
                context.CheckingChanged += OnCheckingChanged;
                context.CheckButtonEnabledChanged -= OnCheckButtonEnabledChanged;
                context.CheckButtonEnabledChanged += OnCheckButtonEnabledChanged;
                context.SelectionModeChanged -= OnSelectionModeChanged;
                context.SelectionModeChanged += OnSelectionModeChanged;
            }
        }

        /// <summary>
        /// Makes the same copy as BindToContext, but hooks the change events on every platform, UWP
        /// included.
        /// </summary>
        public void BindToContextExpandableCell(ContextMenuViewItem<TItem> context)
        {
            if (CheckButton != null)
            {
                CheckButton.IsChecked = context.IsChecked;
                CheckButton.IsCheckingEnabled = context.IsCheckButtonEnabled;
                CheckButton.IsSelectionModeEnabled = context.IsSelectionModeEnabled;
                CheckButton.CheckCommand = context.CheckCommand;
            }

            context.CheckingChanged -= OnCheckingChanged;
            context.CheckingChanged += OnCheckingChanged;
            context.CheckButtonEnabledChanged -= OnCheckButtonEnabledChanged;
            context.CheckButtonEnabledChanged += OnCheckButtonEnabledChanged;
            context.SelectionModeChanged -= OnSelectionModeChanged;
            context.SelectionModeChanged += OnSelectionModeChanged;
        }

        public void OnCheckingChanged(object sender, bool isChecked)
        {
            if (CheckButton != null)
            {
                CheckButton.IsChecked = isChecked;
            }
        }

        public void OnCheckButtonEnabledChanged(object sender, bool isEnabled)
        {
            if (CheckButton != null)
            {
                CheckButton.IsCheckingEnabled = isEnabled;
            }
        }

        private void OnSelectionModeChanged(object sender, bool isEnabled)
        {
            if (CheckButton != null)
            {
                CheckButton.IsSelectionModeEnabled = isEnabled;
            }
        }

        /// <summary>
        /// Does nothing on UWP, where BindToContext hooks the events. Besides hooking, it pushes
        /// only the current IsChecked to the button; the enabled and selection-mode values keep
        /// whatever was last copied.
        /// </summary>
        public void Subscribe(ContextMenuViewItem<TItem> context)
        {
            if (Device.RuntimePlatform == Device.UWP)
            {
                return;
            }

            context.CheckingChanged -= OnCheckingChanged;
            context.CheckingChanged += OnCheckingChanged;
            context.CheckButtonEnabledChanged -= OnCheckButtonEnabledChanged;
            context.CheckButtonEnabledChanged += OnCheckButtonEnabledChanged;
            context.SelectionModeChanged -= OnSelectionModeChanged;
            context.SelectionModeChanged += OnSelectionModeChanged;
            OnCheckingChanged(this, context.IsChecked);
        }

        /// <summary>
        /// Also does nothing on UWP, matching Subscribe.
        /// </summary>
        public void Unsubscribe(ContextMenuViewItem<TItem> context)
        {
            if (Device.RuntimePlatform == Device.UWP)
            {
                return;
            }

            context.CheckingChanged -= OnCheckingChanged;
            context.CheckButtonEnabledChanged -= OnCheckButtonEnabledChanged;
            context.SelectionModeChanged -= OnSelectionModeChanged;
        }
    }

    public class ContextMenuCellButton : VelbeVik.Controls.AZView.AZViewCellButton
    {
        protected readonly MultiselectButton MultiSelectButton;

        /// <summary>
        /// The MultiselectButton is added as a child to show the icon. The title label is
        /// left-aligned and clips over multiple lines.
        /// </summary>
        public ContextMenuCellButton()
        {
            SubtextColor = Colors.GrayTextColor();
            MultiSelectButton = new MultiselectButton { BackgroundColor = Color.Transparent };
            Children.Add(MultiSelectButton);
            TitleLabel.HorizontalTextAlignment = TextAlignment.Start;
            TitleLabel.Ellipsis = EllipsisMode.MultiLineClip;
        }

        /// <summary>
        /// Changing the icon marks the button dirty and invalidates layout, since OnGoodLayout
        /// sizes the icon column from the image size. The other forwarding properties below do
        /// neither.
        /// </summary>
        public ImageProxy Icon
        {
            get => MultiSelectButton.Icon;
            set
            {
                MultiSelectButton.Icon = value;
                MakeDirty();
                this.InvalidateLayout();
            }
        }

        public bool IconEnabled
        {
            get => MultiSelectButton.IconEnabled;
            set => MultiSelectButton.IconEnabled = value;
        }

        public bool IsAvailableOffline
        {
            get => MultiSelectButton.IsAvailableOffline;
            set => MultiSelectButton.IsAvailableOffline = value;
        }

        public bool IsUpdated
        {
            get => MultiSelectButton.IsUpdated;
            set => MultiSelectButton.IsUpdated = value;
        }

        /// <summary>
        /// Always false, whatever the base would report.
        /// </summary>
        public override bool TrackPointerPress
        {
            get { return false; }
        }

        public ICheckButton CheckButton => MultiSelectButton;

        protected override Size OnGoodLayout(
            double width,
            double height,
            bool shouldLayout,
            MeasureConstraint measureConstraint)
        {
            // Uses the icon's size, falling back to the selected icon's size, and to an empty 0×0
            // size when neither exists.
            var circleSize = (MultiSelectButton.Icon ?? MultiSelectButton.SelectedIcon)?.ImageSize ?? SkiaSharp.SKSize.Empty;
            var iconWidth = circleSize.Width + AppConstants.StandardSpace * 3;
            // The text width leaves room for the icon column and for one ButtonSize at the right.
            var titleSize = TitleLabel.MeasureText(width - iconWidth - AppConstants.ButtonSize, height);
            var subtitleSize = string.IsNullOrEmpty(SubtitleLabel.Text)
                ? Size.Zero
                : SubtitleLabel.MeasureText(width - iconWidth - AppConstants.ButtonSize, height);
            var space = AppConstants.StandardSpace * 4;
            // Height is the taller of text plus four StandardSpace and icon plus four
            // StandardSpace, then raised to at least ButtonSize. Example: with StandardSpace 4,
            // ButtonSize 48, a 24×24 icon, a title 20 high and no subtitle, iconWidth = 24 + 12 =
            // 36 and contentHeight = max(36, 40, 48) = 48.
            var contentHeight = System.Math.Max(titleSize.Height + subtitleSize.Height + space, circleSize.Height + space);
            var buttonsHeight = AppConstants.ButtonSize;
            contentHeight = System.Math.Max(contentHeight, buttonsHeight);
            if (shouldLayout)
            {
                // A lone title is centred vertically: (48 − 20) / 2 = 14 in the example. With a
                // subtitle, the title is pinned 2 StandardSpace from the top and the subtitle 2
                // StandardSpace from the bottom.
                var titleY = (contentHeight - titleSize.Height) / 2;
                if (subtitleSize != Size.Zero)
                {
                    titleY = AppConstants.StandardSpace * 2;
                }

                var circleViewSize = new Size(iconWidth, contentHeight);

                MultiSelectButton.Layout(GetBounds(IconLeftMargin, 0, circleViewSize.Width, circleViewSize.Height));
                TitleLabel.Layout(GetBounds(
                    IconLeftMargin + iconWidth,
                    titleY,
                    titleSize.Width,
                    titleSize.Height));

                // Laid out even when the subtitle is empty, as a zero-size box.
                SubtitleLabel.Layout(GetBounds(
                    IconLeftMargin + iconWidth,
                    contentHeight - AppConstants.StandardSpace * 2 - subtitleSize.Height,
                    subtitleSize.Width,
                    subtitleSize.Height));
            }

            // The cell always takes the full offered width.
            return new Size(width, contentHeight);
        }
    }
}

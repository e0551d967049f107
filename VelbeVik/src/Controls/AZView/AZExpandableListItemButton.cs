/*
 * Shows one alphabet-group row: a bold letter heading with an arrow, and, while expanded, a stack
 * of context-menu cells built from the bound group's items. Binding an AZItemGroup sets the
 * heading and installs a command. Each run of that command flips the expanded flag, builds or
 * removes the child cells in SetExpand, and writes the flag back to the group. OnGoodLayout reads
 * the same flag to decide whether the stacks take space below the heading. After each toggle the
 * control lays itself out again and, on iOS, asks the hosting list or message subscribers to
 * refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelbeVik.Base.ContextMenu;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Services.Utilities;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using VelbeVik.Utilities.Image;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Size = Xamarin.Forms.Size;

namespace VelbeVik.Controls.AZView
{
    public class AZExpandableListItemButton : ContextMenuCellButton
    {
        /// <summary>
        /// Shared by all instances: the up arrow is shown while expanded and the down arrow while
        /// collapsed.
        /// </summary>
        private static readonly ImageProxy HideIcon = SvgImageProvider.ExpandUpIcon;
        private static readonly ImageProxy ExpandIcon = SvgImageProvider.ExpandDownIcon;

        private readonly ExtendedLabel _titleLabel;
        /// <summary>
        /// Input-transparent so taps reach this button's Command rather than the icon; the negative
        /// left margin pulls it one standard space toward the title.
        /// </summary>
        private readonly IconButton _expandIcon;
        private readonly StackLayout _hiddenStackLayout;
        private readonly StackLayout _stackLayout;
        /// <summary>
        /// Views created by the last expand, kept so that a collapse removes exactly those cells
        /// from the hidden layout.
        /// </summary>
        private List<View> _childButtons = new List<View>();

        /// <summary>
        /// Changed only by the command set in OnBindingContextChanged, and read by OnGoodLayout to
        /// decide whether the child stacks are laid out.
        /// </summary>
        bool _isExpanded;

        public AZExpandableListItemButton()
        {
            ShowBottomLine = true;
            _titleLabel = new ExtendedLabel();
            _titleLabel.FontStyle = FontStyleProvider.FSHeader;
            _titleLabel.VerticalOptions = LayoutOptions.CenterAndExpand;
            _titleLabel.BackgroundColor = Color.Transparent;
            _titleLabel.TextColor = Colors.BaseTextColor();
            _titleLabel.FontAttributes = FontAttributes.Bold;
            Children.Add(_titleLabel);

            _expandIcon = new IconButton
            {
                Icon = ExpandIcon,
                Margin = new Thickness(-AppConstants.StandardSpace, 0, 0, 0),
                InputTransparent = true
            };
            Children.Add(_expandIcon);

            _hiddenStackLayout = new StackLayout();

            _stackLayout = new StackLayout();
            _stackLayout.Children.Add(_hiddenStackLayout);
            Children.Add(_stackLayout);
        }

        /// <summary>
        /// Swaps the arrow and the bottom line, then either builds one ContextMenuCell per group
        /// item or removes the tracked cells, and finally forces a fresh layout pass.
        /// </summary>
        private void SetExpand(bool visible)
        {
            _expandIcon.Icon = visible ? HideIcon : ExpandIcon;

            _expandIcon.ForceLayout();
            ShowBottomLine = !visible;

            if (visible)
            {
                var itemGroup = (BindingContext as AZItemGroup<ContextMenuViewItem<Services.ContentItem.ContentItem>>);
                if (itemGroup != null)
                {
                    // The hidden layout is added straight into Children only when it has no parent;
                    // it is normally nested in _stackLayout since construction.
                    if (_hiddenStackLayout.Parent == null)
                        Children.Add(_hiddenStackLayout);
                    // ToList takes a snapshot, so the loop walks a fixed item list; an empty group
                    // adds no cells.
                    foreach (ContextMenuViewItem<Services.ContentItem.ContentItem> mExpandableLinkButtonModel in itemGroup.ToList())
                    {
                        ContextMenuCell<Services.ContentItem.ContentItem> cell = new ContextMenuCell<Services.ContentItem.ContentItem>();
                        cell.BindingContext = mExpandableLinkButtonModel;
                        cell.BindToContextExpandableCell(mExpandableLinkButtonModel);

                        _childButtons.Add(cell.View);
                        _hiddenStackLayout.Children.Add(cell.View);

                    }
                }
            }
            else
            {
                foreach (var childButton in _childButtons)
                {
                    _hiddenStackLayout.Children.Remove(childButton);
                }
                _childButtons.Clear();
                Children.Remove(_hiddenStackLayout);
            }


            // These calls run after the child views change, so the new height from OnGoodLayout is
            // picked up.
            MakeDirty();
            this.InvalidateLayout();
            ForceLayout();

            if (Device.RuntimePlatform == Device.iOS)
            {
                // If the grandparent is a PositionListView it is told to resize; otherwise a
                // "Refresh" message carrying this button goes to MessagingCenter subscribers.
                var parentCell = this.Parent?.Parent as PositionListView;
                parentCell?.InvokeSizeChanged();
                if (parentCell == null)
                {
                    MessagingCenter.Send<AZExpandableListItemButton>(this, "Refresh");
                }
            }
        }

    
    protected override void OnBindingContextChanged()
    {
        base.OnBindingContextChanged();

        var viewModel = BindingContext as AZItemGroup<ContextMenuViewItem<Services.ContentItem.ContentItem>>;
        if (viewModel == null)
            return;

        _titleLabel.Text = viewModel.FirstLetter;

        // Each new binding replaces the Command; the lambda reads BindingContext again when it
        // runs, so the flag is written to whichever group is bound at that moment.
        Command = new DelegateCommand(() =>
        {
            _isExpanded = !_isExpanded;
            SetExpand(_isExpanded);

            var itemGroup = BindingContext as AZItemGroup<ContextMenuViewItem<Services.ContentItem.ContentItem>>;
            if (itemGroup != null)
                itemGroup.IsExpanded = _isExpanded;
        });
    }

    protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
    {
        // topLine, two standard spaces, is used as the x origin of the title and of both stacks.
        float topLine = (2f * AppConstants.StandardSpace);
        double totalHeight = 0f;

        var titleSize = _titleLabel.MeasureText(width - (AppConstants.StandardSpace) * 4, double.PositiveInfinity);
        // The heading row is at least one button tall; for example, a 20-high title with a
        // ButtonSize of 44 gives a row 44 high and a title y of 22 - 10 = 12, which centres it.
        double finalCtrlHeight = Math.Max(titleSize.Height, AppConstants.ButtonSize);

        _titleLabel.Layout(GetBounds(
            topLine, ((finalCtrlHeight / 2) - (titleSize.Height / 2)), width, finalCtrlHeight));

        // The arrow sits at the top right: width minus the icon size, minus the right safe area,
        // minus either the left safe area in right-to-left mode or one standard space plus the
        // right safe area otherwise.
        _expandIcon.Layout(GetBounds(
            width - (IsRightToLeft ? SafeArea.Left : AppConstants.StandardSpace + SafeArea.Right) - AppConstants.ButtonSize - SafeArea.Right, totalHeight, AppConstants.ButtonSize, AppConstants.ButtonSize));

        totalHeight += finalCtrlHeight;

        // Collapsed rows stop at the heading height; expanded rows place both stacks just below it
        // and grow by the hidden stack's requested height.
        if (_isExpanded)
        {

            var size = _stackLayout.Measure(width, height);
            _stackLayout.Layout(GetBounds(topLine, totalHeight, width, size.Request.Height));

            var hidenStackLayoutSize = _hiddenStackLayout.Measure(width, height);
            _hiddenStackLayout.Layout(GetBounds(topLine, totalHeight, width, hidenStackLayoutSize.Request.Height));

            totalHeight += hidenStackLayoutSize.Request.Height;
        }

        return new Size(width, totalHeight);
    }
}
}

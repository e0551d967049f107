/*
 * Shows one letter group as a community-toolkit Expander whose header is a horizontal row holding
 * the bold letter and an arrow icon. The Expander is created on the first binding; every binding
 * then updates the heading and keeps a reference to the item's child list. A tap either creates a
 * ContextMenuCell for every child and sets them as the Expander's content, or removes those cells
 * and clears the content. Layout gives the Expander the full width and whatever height it
 * requests.
 */
using System.Collections.Generic;
using VelbeVik.Base.ContextMenu;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Services.ContentItem;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using VelbeVik.Utilities.Image;
using SkiaSharp.Views.Forms;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;

namespace VelbeVik.Controls.AZView
{
    public class AZViewExpander : TileButtonBase2
    {
        private static readonly ImageProxy HideIcon = SvgImageProvider.ExpandUpIcon;
        private static readonly ImageProxy ExpandIcon = SvgImageProvider.ExpandDownIcon;

        private readonly ExtendedLabel _titleLabel;
        private StackLayout _stackLayout;
        private StackLayout _hiddenStackLayout;
        private readonly IconButton _expandIcon;
        private Expander _expander;
        /// <summary>
        /// Holds the bound item's own list object and is read only on a tap, so changes to that
        /// list show on the next expand.
        /// </summary>
        private List<ContextMenuViewItem<ContentItem>> _chlidren = new List<ContextMenuViewItem<ContentItem>>();
        /// <summary>
        /// Cells created on the last expand, tracked so the collapse branch removes only them.
        /// </summary>
        private List<View> _childButtons = new List<View>();

        public AZViewExpander()
        {
            _titleLabel = new ExtendedLabel();
            _titleLabel.FontStyle = FontStyleProvider.FSHeader;
            _titleLabel.VerticalOptions = LayoutOptions.CenterAndExpand;
            _titleLabel.BackgroundColor = Color.Transparent;
            _titleLabel.TextColor = Colors.BaseTextColor();
            _titleLabel.FontAttributes = FontAttributes.Bold;
            _titleLabel.Margin = new Thickness(AppConstants.ContentMargin, AppConstants.ContentMargin, AppConstants.ContentMargin, AppConstants.ContentMargin);

            _stackLayout = new StackLayout();
            _stackLayout.Orientation = StackOrientation.Horizontal;
            _stackLayout.Children.Add(_titleLabel);

            _hiddenStackLayout = new StackLayout();

            _expandIcon = new IconButton
            {
                Icon = ExpandIcon,
                Margin = new Thickness(-AppConstants.StandardSpace, 0, 0, 0),
                InputTransparent = true,
                HorizontalOptions = LayoutOptions.End

            };
            _stackLayout.Children.Add(_expandIcon);

        }

        /// <summary>
        /// The Expander is created, added to Children and subscribed once, on the first binding
        /// change.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            // A context that is not an AZViewListItem, including null, leaves the control
            // unchanged.
            var viewModel = BindingContext as AZViewListItem;
            if (viewModel == null)
                return;

            if (_expander == null)
            {
                _expander = new Expander()
                {
                    Header = _stackLayout
                };
                Children.Add(_expander);
                _expander.Tapped += ExpanderOnTapped;
            }

            // The arrow reflects the Expander's state at binding time.
            _expandIcon.Icon = _expander.IsExpanded ? HideIcon : ExpandIcon;
           
            _titleLabel.Text = viewModel.FirstLetter;
            _chlidren = viewModel.Children;

        }

     

        private void ExpanderOnTapped(object sender, System.EventArgs e)
        {
            // Each expand builds fresh cells from the current child list; an empty list gives an
            // empty content stack.
            if (_expander.IsExpanded)
            {
                foreach (ContextMenuViewItem<ContentItem> mExpandableLinkButtonModel in _chlidren)
                {
                    ContextMenuCell<ContentItem> cell = new ContextMenuCell<ContentItem>();
                    cell.BindingContext = mExpandableLinkButtonModel;
                    cell.BindToContextExpandableCell(mExpandableLinkButtonModel);

                    _childButtons.Add(cell.View);
                    _hiddenStackLayout.Children.Add(cell.View);

                }

                // The hidden stack is added to Children and also set as the Expander's content;
                // the collapse branch undoes both.
                Children.Add(_hiddenStackLayout);
                _expander.Content = _hiddenStackLayout;
            }
            else
            {
                foreach (var childButton in _childButtons)
                {
                    _hiddenStackLayout.Children.Remove(childButton);
                }
                _childButtons.Clear();
                _expander.Content = null;
                Children.Remove(_hiddenStackLayout);

            }


            // Forces a new measure so OnGoodLayout picks up the Expander's changed height.
            this.InvalidateLayout();
            MakeDirty();
            ForceLayout();
        }

        protected override bool IsDrawable => true;

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
           
            // Measuring with unbounded height lets the Expander report its full height, header
            // plus any content, and that height becomes this control's height.
            var expanderSize = _expander.Measure(width, double.PositiveInfinity);
            _expander.Layout(GetBounds(0,0, width, expanderSize.Request.Height));
            
            return new Size(width, expanderSize.Request.Height);
        }
    }
}

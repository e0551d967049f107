/*
 * List cell that shows a highlight item's title as a single label. The cell hands its binding
 * context to the button, which copies Title into the label when the context is a HighlightItem.
 * Layout insets the label by a margin on the left, top and right.
 */
using VelbeVik.Base;
using VelbeVik.Base.GenericCell;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Services.Language;
using VelbeVik.SubViews.Base;
using VelbeVik.SubViews.Products;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using VelbeVik.ViewModels;
using Xamarin.Forms;
using static VelbeVik.Utilities.FontStyleProvider;

namespace VelbeVik.Controls.AdHocEvent
{
    public class HighlightCategoryListCell : ViewCellBase
    {
        public HighlightCategoryListCell()
        {
            // viewButton is used again in OnBindingContextChanged to pass the context on.
            viewButton = new HighlightCategoryListButton();
            View = viewButton;
        }

        protected override void OnBindingContextChanged()
        {
            viewButton.BindingContext = BindingContext;
        }
    }

    public class HighlightCategoryListButton : TileButton2
    {
        private readonly ExtendedLabel _titleLabel;

        public HighlightCategoryListButton()
        {
            // The base TileButton2 children are removed first, so the title label is this button's
            // only child.
            ClearAllViews();
            BackgroundColor = Colors.BackgroundColor();
            _titleLabel = new ExtendedLabel()
            {
                HorizontalTextAlignment = TextAlignment.Start,
                TextColor = Colors.BaseTextColor(),
                FontStyle = FSLarger
            };
            Children.Add(_titleLabel);
        }

        protected override void OnBindingContextChanged()
        {
            // Other binding contexts leave the previous title in place.
            if (BindingContext is SubViews.AdHocEvent.ViewModels.HighlightItem vm)
            {
                _titleLabel.Text = vm.Title;
            }
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout,
            MeasureConstraint measureConstraint)
        {
            var margin = AppConstants.ContentMargin;

            double yOffset = margin;
            var size = _titleLabel.MeasureText(width - 2 * margin, double.PositiveInfinity);
            if (shouldLayout)
                _titleLabel.Layout(GetBounds(margin, yOffset, size.Width, size.Height));
            // Height is the top margin plus the text height, with no margin below.
            return new Size(width, yOffset + size.Height);
        }
    }
}

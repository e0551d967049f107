/*
 * Draws the header row of a search result group: a bold title and, when enabled, a "Show more"
 * button below it. Both are inset from the left by two standard spaces. OnGoodLayout stacks them
 * and reports the height it used, and Draw adds a bottom separator line unless the header is
 * Selected. The load-more button's visibility and command are exposed as properties that pass
 * straight through to the inner button.
 */
using VelbeVik.Services.Language;
using VelbeVik.Services.Utilities;
using VelbeVik.SubViews.Products;
using VelbeVik.Utilities.Image;
using VelbeVik.Utilities.Layout;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace VelbeVik.SubViews.FullTextSearch
{
    using VelbeVik.Controls.BasicControls;
    using VelbeVik.Controls.ControlsBase;
    using VelbeVik.Utilities;

    public class SearchViewCellHeaderButton : TileButton2
    {
        private readonly GoToButton _loadMoreButton;

        public bool Selected { get; set; }

        public SearchViewCellHeaderButton()
        {
            BackgroundColor = Colors.BackgroundColor();

            this.TitleLabel.TextColor = Colors.BaseTextColor();
            this.TitleLabel.FontAttributes = FontAttributes.Bold;

            _loadMoreButton = new GoToButton
            {
                Icon = SvgImageProvider.ShowMoreIconSource,
                BackgroundColor = Color.Transparent,
                Text = "Show_More".Localize(),
                FontStyle = FontStyleProvider.FSAllCaps,
                TextColor = Colors.GrayTextColor(),
                IsVisible = false,
                IsRecycleElement = true
            };
            this.Children.Add(_loadMoreButton);
        }

        public bool IsLoadMoreButtonVisible
        {
            get { return _loadMoreButton.IsVisible; }
            set { _loadMoreButton.IsVisible = value; }
        }
        
        public DelegateCommand ShowMoreButtonCommand
        {
            get { return _loadMoreButton.Command; }
            set { _loadMoreButton.Command = value; }
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            var startPositionX = AppConstants.StandardSpace * 2f;
            var currentY = (double)AppConstants.StandardSpace;
            // The title gets the full width less two standard spaces on each side, and its height
            // is truncated before it advances Y.
            var labelSize = this.TitleLabel.MeasureText(width - AppConstants.StandardSpace * 4f, double.PositiveInfinity);
            this.TitleLabel.Layout(GetBounds(startPositionX, currentY, labelSize.Width, labelSize.Height));
            currentY += System.Math.Truncate(labelSize.Height);
            currentY += AppConstants.StandardSpace;

            // A hidden button takes no space. For example, with a space of 8 and a 20.6-high
            // title, the returned height is 8 + 20 + 8 = 36.
            if (_loadMoreButton.IsVisible)
            {
                var loadMoreSize = _loadMoreButton.GoodMeasure(
                        width - (2f * startPositionX),
                        double.PositiveInfinity,
                        MeasureConstraint.Width);

                _loadMoreButton.Layout(GetBounds(startPositionX, currentY, loadMoreSize.Width, loadMoreSize.Height));
                currentY += loadMoreSize.Height + AppConstants.StandardSpace;
            }

            return new Size(width, System.Math.Truncate(currentY));
        }

        public override void Draw(object sender, SkiaSharp.Views.Forms.SKPaintSurfaceEventArgs e)
        {
            if (!this.Selected)
            {
                // The separator sits one scaled unit above the bottom edge and spans the width
                // less two standard spaces at each end. It is drawn 1 wide in the border colour.
                var lineY = e.Info.Rect.Bottom - ScaleDimension(1);
                var lineEndX = e.Info.Width - 2f * AppConstants.StandardSpace;
                e.Surface.Canvas.DrawLine(
                    new SkiaSharp.SKPoint(2f * AppConstants.StandardSpace, lineY),
                    new SkiaSharp.SKPoint(lineEndX, lineY),
                    Colors.BorderColor().ToSKColor().ToPaint(SkiaSharp.SKPaintStyle.StrokeAndFill, 1f));
            }
        }
    }
}

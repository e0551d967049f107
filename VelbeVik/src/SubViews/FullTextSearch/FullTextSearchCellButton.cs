/*
 * Draws and lays out one search-result row: a title, a gray subtitle, and an optional localized
 * show-more button below them. FullTextSearchCell assigns SearchMoreCommand, its parameter and
 * ShowLoadMoreButton. The inner button's own command only forwards to SearchMoreCommand with that
 * parameter. When the inner button is visible, Draw adds a separator along the bottom edge, and
 * OnGoodLayout stacks the button under the base content with padding above and below it.
 */
using System;
using SkiaSharp;
using SkiaSharp.Extended.Svg;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using VelbeVik.Base.ContextMenu;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Services.Language;
using VelbeVik.Services.Search;
using VelbeVik.Services.Utilities;
using VelbeVik.SubViews.Products;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Image;
using VelbeVik.Utilities.Layout;

namespace VelbeVik.SubViews.FullTextSearch
{
    public class FullTextSearchCellButton : ContextMenuCellButton
    {
        private readonly GoToButton _loadMoreButton;
        private bool _showLoadMoreButton;
        
        private const double DefaultIconSize = 24D;

        public FullTextSearchCellButton()
        {
            BackgroundColor = Colors.BackgroundColor();

            IconLeftMargin = (int)AppConstants.StandardSpace / 2;
            TitleLabel.FontStyle = FontStyleProvider.FSListViewItemTitle;
            TitleLabel.HorizontalTextAlignment = TextAlignment.Start;
            SubtitleLabel.TextColor = Colors.GrayTextColor();
            SubtitleLabel.FontStyle = FontStyleProvider.FSListViewItemSubtitle;

            Children.Add(SubtitleLabel);

            _loadMoreButton = new GoToButton
            {
                Icon = SvgImageProvider.ShowMoreIconSource,
                BackgroundColor = Color.Transparent,
                Text = VelbeVik.Services.Language.LanguageExtensions.Localize("Show_More"),
                FontStyle = FontStyleProvider.FSAllCaps,
                TextColor = Colors.GrayTextColor(),
                IsVisible = false,
                IsRecycleElement = true,
                Command = new DelegateCommand(ExecuteLoadMore),
                Kind = TileButton2.TileButtonStyle.SimpleHover
            };

            Children.Add(_loadMoreButton);
        }
        
        public bool ShowLoadMoreButton
        {
            get => _showLoadMoreButton;
            set
            {
                if (_showLoadMoreButton != value)
                {
                    _showLoadMoreButton = value;
                    // Draw and OnGoodLayout check the inner button's IsVisible, not this field, so
                    // this line is what actually switches the extra drawing and height on or off.
                    _loadMoreButton.IsVisible = _showLoadMoreButton;
                }
            }
        }

        protected override void OnHoverChanged(bool isHover)
        {
            base.OnHoverChanged(isHover);
            // The load-more button takes the same hover tint as the row and turns transparent
            // again when hover ends.
            _loadMoreButton.BackgroundColor = isHover ? Colors.SimpleHoverColor() : Color.Transparent;
        }

        private void ExecuteLoadMore()
        {
            // Does nothing when no command has been assigned, as happens before the cell binds to
            // a SearchViewItem.
            SearchMoreCommand?.Execute(SearchMoreCommandParameter);
        }

        public DelegateCommand SearchMoreCommand { get; set; }
        public object SearchMoreCommandParameter { get; set; }

        public override void Draw(object sender, SKPaintSurfaceEventArgs e)
        {
            if (_loadMoreButton.IsVisible)
            {
                base.Draw(sender, e);
                // The line sits one scaled unit above the bottom edge and is inset by two scaled
                // standard spaces on both left and right. It uses the border colour with a width
                // of 1.
                e.Surface.Canvas.DrawLine(
                    new SKPoint(
                        EmptyTileButton.ScaleDimension(2 * AppConstants.StandardSpace),
                        e.Info.Rect.Bottom - EmptyTileButton.ScaleDimension(1)),
                    new SKPoint(e.Info.Width - EmptyTileButton.ScaleDimension(AppConstants.StandardSpace * 2),
                        e.Info.Rect.Bottom - EmptyTileButton.ScaleDimension(1)),
                    SkiaSharpHelper.ToPaint(Colors.BorderColor().ToSKColor(),
                        SKPaintStyle.StrokeAndFill,
                        1
                    ));
            }
            else
            {
                base.Draw(sender, e);
            }
        }

        /// <summary>
        /// Height is the base layout height, plus, when the load-more button shows, one standard
        /// space, the button height and another standard space. That total is raised to at least
        /// four standard spaces plus the icon height, then truncated. Example with StandardSpace 8,
        /// no icon (24 used), base 40 and button 30: 40+8+30+8 = 86, which beats the minimum 32+24
        /// = 56, giving 86.
        /// </summary>
        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            double iconHeight = Icon?.ImageSize.Height ?? DefaultIconSize;
                
            var resultSize = base.OnGoodLayout(width, height, shouldLayout, measureConstraint);
            double resultHeight = resultSize.Height;

            if (_loadMoreButton.IsVisible)
            {
                resultHeight += AppConstants.StandardSpace;
                
                // Only the width is constrained, to the text column width from CalculateTextWidth;
                // the height may grow as needed.
                Size loadMoreSize = _loadMoreButton.GoodMeasure(
                    CalculateTextWidth(width),
                    double.PositiveInfinity,
                    MeasureConstraint.Width);
                
                // Placed at the running height, so it starts below the base content plus the top
                // padding. It is indented by two standard spaces plus the icon margin.
                _loadMoreButton.Layout(
                    GetBounds(AppConstants.StandardSpace * 2 + IconLeftMargin, resultHeight, loadMoreSize.Width,
                        loadMoreSize.Height));
                resultHeight += loadMoreSize.Height;

                resultHeight += AppConstants.StandardSpace;
            }

            // Keeps a row without the button at least as tall as the icon with two standard spaces
            // of padding above and below.
            if (resultHeight < AppConstants.StandardSpace * 4 + iconHeight)
            {
                resultHeight = AppConstants.StandardSpace * 4 + iconHeight;
            }
            
            return new Size(width, Math.Truncate(resultHeight));
        }
    }
}

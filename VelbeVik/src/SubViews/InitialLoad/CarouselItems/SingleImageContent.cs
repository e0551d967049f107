/*
 * Carousel page with one icon centered above a title and subtitle, bound from a
 * SingleImageCarouselItem. The size hook picks compact fonts and a compact icon variant for narrow
 * phone landscape. The layout pass centers the whole block vertically and stores the icon's top in
 * _imageTop, which Draw then uses to paint the icon horizontally centered on the canvas.
 */
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace VelbeVik.SubViews.InitialLoad.CarouselItems
{
    public class SingleImageContent : TileButtonBase2
    {
        private readonly ExtendedLabel _subtitleLabel;

        private ScalableIcon _icon;
        /// <summary>
        /// Set by layout and read by Draw; it stays zero until a layout has run.
        /// </summary>
        private double _imageTop;
        private bool _compactLayout;

        public SingleImageContent()
        {
            BackgroundColor = Color.Transparent;

            _subtitleLabel = new ExtendedLabel
            {
                HorizontalTextAlignment = TextAlignment.Center,
                Ellipsis = Controls.Other.EllipsisMode.MultiLineClip
            };

            UpdateFontSizes();

            Children.Add(_subtitleLabel);
        }

        protected override bool IsDrawable => true;

        protected override void OnSizeAllocated(double width, double height)
        {
            if (width > 0)
            {
                // Compact mode applies in phone landscape below 500 units of width, and the fonts
                // are switched before the base class receives the size.
                _compactLayout = IsSmallPhoneLandscape(width);
                UpdateFontSizes();
            }

            base.OnSizeAllocated(width, height);
        }

        private static bool IsSmallPhoneLandscape(double width)
        {
            return IsPhoneLandscape() && width < 500;
        }

        private static bool IsPhoneLandscape()
        {
            return !AppConstants.IsPortrait && Device.Idiom == TargetIdiom.Phone;
        }

        private void UpdateFontSizes()
        {
            if (_compactLayout)
            {
                _subtitleLabel.FontStyle = FontStyleProvider.FSCarouselSmallText;
                TitleLabel.FontStyle = FontStyleProvider.FSTileTitle;
            }
            else
            {
                _subtitleLabel.FontStyle = FontStyleProvider.FSTileTitle;
                TitleLabel.FontStyle = FontStyleProvider.FSPresentationTitle;
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (BindingContext is SingleImageCarouselItem item)
            {
                TitleLabel.Text = item.Title;
                _subtitleLabel.Text = item.Subtitle;

                _icon = item.Image;

                MakeDirty();
            }
        }

        public override void Draw(object sender, SKPaintSurfaceEventArgs e)
        {
            // Draws nothing until an item with an image has been bound.
            var icon = _icon?.GetIcon(_compactLayout);
            if (icon != null)
            {
                icon.DrawIcon(e.Surface.Canvas, true, new SkiaSharp.SKPoint((float)((Width - icon.ImageSize.Width) / 2), (float)_imageTop));
            }
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            if (shouldLayout)
            {
                // Outside phone landscape the subtitle is limited to the middle three quarters of
                // the width; for width 400 that is 300.
                double xIndent = width / 8;

                var iconDimensions = _icon.GetIcon(_compactLayout).ImageSize;
                double horizontalMargin = (AppConstants.ContentMargin / 2);
                Size checkTitleSize = TitleLabel.MeasureText(
                    width - (horizontalMargin * 2),
                    height);
                Size checkSubtitleSize = _subtitleLabel.MeasureText(IsPhoneLandscape() ? width : width - (xIndent * 2), height);
                // Total height of the block: icon, title and subtitle, two StandardSpace gaps, and
                // a ContentMargin above and below.
                double minHeight = 2 * AppConstants.ContentMargin + 2 * AppConstants.StandardSpace + iconDimensions.Height + checkTitleSize.Height + checkSubtitleSize.Height;

                // Centers the block; for example, height 600 with a 400-unit block puts the icon
                // top at 100 plus ContentMargin.
                double yPos = (height - minHeight) / 2 + AppConstants.ContentMargin;
                _imageTop = yPos;
                yPos += iconDimensions.Height + AppConstants.StandardSpace;

                TitleLabel.Layout(GetBounds((width - checkTitleSize.Width) / 2, yPos, checkTitleSize.Width, checkTitleSize.Height));
                yPos += checkTitleSize.Height + AppConstants.StandardSpace;
                // The subtitle is centered in whatever height remains below the title rather than
                // placed directly under it.
                _subtitleLabel.Layout(GetBounds((width - checkSubtitleSize.Width) / 2, yPos + (height - yPos - checkSubtitleSize.Height) / 2, checkSubtitleSize.Width, checkSubtitleSize.Height));
            }
                        
            return new Size(width, height);
        }
    }
}

/*
 * Renders an empty-state tile: the no-documents icon drawn on the Skia canvas, with the inherited
 * title label placed below the vertical centre. Draw paints the icon only when the surface
 * rectangle is non-empty and the view is visible. OnGoodLayout measures the label against the
 * width minus both content margins. It then sets the label's top at half of the height plus the
 * icon height, plus one standard space.
 */
using VelbeVik.Services.Language;

namespace VelbeVik.SubViews.Portfolios
{
    using VelbeVik.Controls.ControlsBase;
    using VelbeVik.Utilities;
    using VelbeVik.Utilities.Image;
    using SkiaSharp.Views.Forms;
    using Xamarin.Forms;

    public class PortfolioEmptyPlaceholder : TileButtonBase2
    {
        private Size _titleLabelSize;
        private readonly ImageProxy _placeholderImage;

        public PortfolioEmptyPlaceholder()
        {
            this.BackgroundColor = Colors.BackgroundColor();
            _placeholderImage = SvgImageProvider.NoDocumentsIconSource;
            TitleLabel.TextColor = Colors.BaseTextColor();
            TitleLabel.HorizontalTextAlignment = TextAlignment.Center;
            TitleLabel.FontStyle = FontStyleProvider.FSStandard;
        }

        protected override bool IsDrawable => true;

        public override void Draw(object sender, SKPaintSurfaceEventArgs e)
        {
            if (e.Info.Rect != SkiaSharp.SKRectI.Empty && IsVisible)
            {
                _placeholderImage.DrawIcon(e.Surface.Canvas, true);
            }
        }

        protected override Size OnGoodLayout(double width, double height, bool performLayout,
            Utilities.Layout.MeasureConstraint measureConstraint)
        {
            var iconHeight = _placeholderImage.ImageSize.Height;
            _titleLabelSize = TitleLabel.MeasureText(width - AppConstants.ContentMargin * 2);
            // For a height of 600 and an icon 100 high, the label starts at 350 + StandardSpace.
            var topMargin = (height + iconHeight) / 2 + AppConstants.StandardSpace;
            TitleLabel.Layout(GetBounds(AppConstants.ContentMargin, topMargin, width - 2 * AppConstants.ContentMargin,
                _titleLabelSize.Height));
            // The placeholder always takes the full space it is offered.
            return new Size(width, height);
        }
    }
}

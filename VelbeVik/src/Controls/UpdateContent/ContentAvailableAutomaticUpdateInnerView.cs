/*
 * A tile with a centred, localized header telling the user to change automatic update settings in
 * Settings, an update settings section below it, and a divider line drawn between them. The
 * binding context is passed straight through to that section.
 */
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.Other;
using VelbeVik.Services.Language;
using VelbeVik.SubViews.Settings.Sections;
using SkiaSharp.Views.Forms;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;

namespace VelbeVik.Controls.UpdateContent
{
    public class ContentAvailableAutomaticUpdateInnerView : ControlsBase.TileButtonBase2
    {
        readonly UpdateSection _updateSection;

        public ContentAvailableAutomaticUpdateInnerView()
        {
            TitleLabel.FontStyle = FontStyleProvider.FSHeader;
            TitleLabel.Ellipsis = EllipsisMode.MultiLineClip;
            TitleLabel.Text = "GoToSettings_ToChangeAutomaticUpdateSettings".Localize();
            _updateSection = new UpdateSection();
            Children.Add(_updateSection);
        }

        protected override void OnBindingContextChanged()
        {
            _updateSection.BindingContext = BindingContext;
        }

        protected override bool IsDrawable => true;

        public override void Draw(object sender, SKPaintSurfaceEventArgs e)
        {
            // The line sits half a content margin below the title, in the middle of the one-margin
            // gap that layout leaves before the section. It is inset two margins from each side.
            e.Surface.Canvas.DrawLine(new SkiaSharp.SKPoint(2 * ScaleDimension(AppConstants.ContentMargin), ScaleDimension(TitleLabel.Bounds.Bottom + 0.5 * AppConstants.ContentMargin)),
                                      new SkiaSharp.SKPoint(e.Info.Width - 2 * ScaleDimension(AppConstants.ContentMargin), ScaleDimension(TitleLabel.Bounds.Bottom + 0.5 * AppConstants.ContentMargin)),
                                      Colors.BorderColor().ToSKColor().ToPaint());
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            double margin = AppConstants.ContentMargin;

            // Both children are measured with one content margin removed on each side.
            Size titleSize = TitleLabel.Measure(width - 2 * margin, double.PositiveInfinity).Request;
            Size automaticViewSize = _updateSection.Measure(width - 2 * margin, double.PositiveInfinity).Request;

            if (shouldLayout)
                TitleLabel.Layout(
                    GetBounds((width - titleSize.Width) / 2, margin, titleSize.Width, titleSize.Height));

            // The title starts one margin from the top and the section one margin below the title,
            // so the total height is margin + title + margin + section + margin.
            double translationY = 2 * margin + titleSize.Height;

            if (shouldLayout)
                _updateSection.Layout(GetBounds(margin, translationY, automaticViewSize.Width, automaticViewSize.Height));

            translationY += automaticViewSize.Height + margin;

            return new Size(width, translationY);
        }
    }
}

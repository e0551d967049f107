/*
 * A stack button showing a centred icon above a centred bold title, both taken from a
 * WebinarsAndCaseStudyButtonStackItem binding context. Its layout keeps the button at least
 * AppConstants.ButtonSize tall by widening the spacing around a short title.
 */
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Controls.Dashboard;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Image;
using VelbeVik.Utilities.Layout;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace VelbeVik.Controls.WebinarsAndCaseStudy
{
    public class WebinarsAndCaseStudyButton : BaseStackButton
    {
        public WebinarsAndCaseStudyButton()
        {
            TitleLabel.FontStyle = FontStyleProvider.FSStandardBold;
            TitleLabel.HorizontalTextAlignment = TextAlignment.Center;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            // Recomputed on every allocation, so the title centres vertically on small screens and
            // aligns to the top otherwise.
            TitleLabel.VerticalTextAlignment = AppConstants.IsSmallScreen ? TextAlignment.Center : TextAlignment.Start;
            base.OnSizeAllocated(width, height);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            WebinarsAndCaseStudyButtonStackItem item = BindingContext as WebinarsAndCaseStudyButtonStackItem;
            if (item == null)
                return;

            // The icon is looked up from the item's content item.
            Icon = SvgImageProvider.GetImageProxyByKey(item.ContentItem);

            Text = item.Title;
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            double iconSpacing = AppConstants.StandardSpace * 2;
            double titleLabelSpacing = iconSpacing;

            // The title width leaves two standard spaces of padding on each side.
            var titleLabelSize = TitleLabel.MeasureText(width - titleLabelSpacing * 2, double.PositiveInfinity);

            double allTogetherHeight = 2 * iconSpacing + titleLabelSize.Height;
            // When the padding plus the title is shorter than ButtonSize, the spacing grows to
            // centre the title. With ButtonSize 100, a title height of 20 and spacing of 16, 52 <
            // 100 gives a spacing of (100 - 20) / 2 = 40.
            if (allTogetherHeight < AppConstants.ButtonSize)
            {
                iconSpacing = (AppConstants.ButtonSize - titleLabelSize.Height) / 2;
            }
            double currentTranslationY = iconSpacing;

            // Without an icon the title starts at the first spacing; with one, the icon height and
            // a second spacing come first.
            if(Icon != null)
                currentTranslationY += Icon.ImageSize.Height + iconSpacing;

            var titleLabelIndent = (width - titleLabelSize.Width) / 2;

            if (shouldLayout)
                TitleLabel.Layout(new Rectangle(titleLabelIndent, currentTranslationY, titleLabelSize.Width, titleLabelSize.Height));

            currentTranslationY += titleLabelSize.Height + iconSpacing;

            return new Size(width, currentTranslationY);
        }

        public override void Draw(object sender, SKPaintSurfaceEventArgs e)
        {
            base.Draw(sender, e);

            // The icon is centred horizontally and drawn two standard spaces from the top.
            Icon?.DrawIcon(e.Surface.Canvas, true, 
                new SKPoint((float)(Width - Icon.ImageSize.Width) / 2, AppConstants.StandardSpace * 2));
        }
    }
}

/*
 * A NavigationElementViewCellButton variant for products. It fits the image instead of filling it,
 * uses tile fonts, and replaces the layout with a square image beside vertically centred text.
 * Navigation, binding and the OnBeforeCommand hook come unchanged from the base.
 */
using VelbeVik.Controls.BasicControls;
using VelbeVik.Navigator;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Utilities;
using VelbeVik.SubViews.Base;
using System;

namespace VelbeVik.Controls.Cells
{
    public class ProductElementViewCellButton : NavigationElementViewCellButton
    {
        public ProductElementViewCellButton()
        {
            Image.ScalingMode = ScalingModeKind.Fit;
            TitleLabel.FontStyle = Utilities.FontStyleProvider.FSTileTitle;
            SubtitleLabel.FontStyle = Utilities.FontStyleProvider.FSTileSubtitle;
        }

        protected override Xamarin.Forms.Size OnGoodLayout(double width, double height, bool shouldLayout, Utilities.Layout.MeasureConstraint measureConstraint)
        {
            double imageSize = 222;

            // Caps 222 at a third of the width through the size table; for example, width 600
            // yields 148.
            imageSize = GetBestImageSize(width, imageSize);

            // The layout keeps 2 × StandardSpace to the left of the image, between image and text,
            // and to the right of the text. The text starts at imageSize + 4 × StandardSpace,
            // hence the 6 × StandardSpace subtracted here.
            var titleMeasure = TitleLabel.MeasureText(width - imageSize - AppConstants.StandardSpace * 6, double.PositiveInfinity);
            var subTitleMeasure = SubtitleLabel.MeasureText(width - imageSize - AppConstants.StandardSpace * 6, double.PositiveInfinity);

            double totalHeaderHeight = titleMeasure.Height + AppConstants.StandardSpace + subTitleMeasure.Height;

            // The tile is as tall as the taller of the image and the text block, plus 2 ×
            // StandardSpace of padding above and below.
            double totalTileHeight = Math.Max(imageSize, totalHeaderHeight) + AppConstants.StandardSpace * 4;

            // The image is centred vertically within the tile.
            var imageBound = GetBounds(AppConstants.StandardSpace * 2, (totalTileHeight - imageSize) / 2, imageSize, imageSize);

            Image.Layout(imageBound);

            // Centres the text vertically between the paddings; it begins at the top padding when
            // the text is taller than the image.
            double yPosition = AppConstants.StandardSpace * 2 + (totalTileHeight - AppConstants.StandardSpace * 4 - totalHeaderHeight) / 2;

            var titleBound = GetBounds(imageSize + AppConstants.StandardSpace * 4, yPosition, titleMeasure.Width, titleMeasure.Height);
            TitleLabel.Layout(titleBound);
            yPosition += titleMeasure.Height;

            yPosition += AppConstants.StandardSpace;

            var subTitleBound = GetBounds(imageSize + AppConstants.StandardSpace * 4, yPosition, subTitleMeasure.Width, subTitleMeasure.Height);

            SubtitleLabel.Layout(subTitleBound);

            // Unlike the base, the height is not truncated. Labels and image are laid out on every
            // call.
            return new Xamarin.Forms.Size(width, totalTileHeight);
        }
    }
}

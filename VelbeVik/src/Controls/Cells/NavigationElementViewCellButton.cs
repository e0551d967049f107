/*
 * A tile that shows a NavigationElement's title, subtitle and image. On tap it runs
 * OnBeforeCommand and then asks the resolved INavigator to show that element. A binding context
 * change copies the element's fields into the labels and image and forces a relayout. OnGoodLayout
 * reserves a left column for the image, stacks the two labels beside it and sizes the image to the
 * resulting text block. GetBestImageSize caps an image size at one third of the width by choosing
 * from a fixed set of sizes.
 */
using VelbeVik.Navigator;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Utilities;
using VelbeVik.SubViews.Base;
using System;
using VelbeVik.Controls.BasicControls;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using Xamarin.Forms;

namespace VelbeVik.Controls.Cells
{
    public class NavigationElementViewCellButton : TileButton2
    {
        protected ExtendedLabel SubtitleLabel;

        protected FocalImageButton Image;

        /// <summary>
        /// Called with the bound element just before navigation; it may be left null.
        /// </summary>
        public Action<NavigationElement> OnBeforeCommand;

        public NavigationElementViewCellButton()
        {
            TitleLabel.FontStyle = Utilities.FontStyleProvider.FSHeader;

            Command = new DelegateCommand(() =>
            {
                // Does nothing when the binding context is not a NavigationElement.
                if (BindingContext is NavigationElement navigationElement)
                {
                    OnBeforeCommand?.Invoke(navigationElement);

                    DRAVEVIO.DRASALIN.Common.Utilities.Resolver.Resolver.Resolve<INavigator>().ShowView(navigationElement);
                }
            });

            SubtitleLabel = new ExtendedLabel
            {
                Text = string.Empty,
                HorizontalTextAlignment = TextAlignment.Start,
                FontStyle = Utilities.FontStyleProvider.FSHeader
            };
            TitleLabel.HorizontalTextAlignment = TextAlignment.Start;
            Children.Add(SubtitleLabel);

            BackgroundColor = Colors.ControlsBackgroundColor();

            Image = new FocalImageButton();
            Image.ScalingMode = ScalingModeKind.Fill;
            Children.Add(Image);
        }

        public static double GetBestImageSize(double width, double imageSize)
        {
            // Example: width 600 gives a limit of 200. Since 222 exceeds it, the best match is
            // 148. Width 900 gives a limit of 300, so 222 is kept.
            if (imageSize > width / 3)
            {
                imageSize = GetBestImageSizeMatch(Convert.ToInt32(width / 3));
            }
            return imageSize;
        }

        public static double GetBestImageSizeMatch(int desiredSize)
        {
            int[] sizes = { 222, 148, 111, 74 };
            foreach (int testValue in sizes)
            {
                // The comparison is strict, so the first size below the request wins: a request of
                // 148 yields 111, and requests of 74 or less fall back to 74. Convert.ToInt32
                // rounds halves to even before this point.
                if (testValue < desiredSize)
                {
                    return testValue;
                }
            }
            return sizes[sizes.Length - 1];
        }

        protected override void OnBindingContextChanged()
        {
            if (BindingContext != null)
            {
                if (BindingContext is NavigationElement navigationElement)
                {
                    TitleLabel.Text = navigationElement.Title;
                    SubtitleLabel.Text = navigationElement.SubTitle;
                    // The path is cleared, the focal point set, and only then the path assigned,
                    // so the new focal point is in place before the new image is set.
                    Image.ImagePath = null;
                    Image.FocalPoint = AppConstants.GetFocalPoint(navigationElement.ImageLocalPath);
                    Image.ImagePath = navigationElement.ImageLocalPath;
                    Image.ForceLayout();
                }
            }
            else
            {
                Image.ImagePath = null;
            }

            // This also runs for a null context, after the image has been cleared.
            MakeDirty();
            ForceLayout();
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, Utilities.Layout.MeasureConstraint measureConstraint)
        {
            double imageSize;
            double imageWidth = 0;
            if (AppConstants.IsCompact)
            {
                // In compact mode, the image column is the capped 222 size plus a margin on each
                // side. imageWidth stays 0, so no vertical centring is applied.
                imageSize = GetBestImageSize(width, 222) + AppConstants.ContentMargin * 2;
            }
            else
            {
                // Otherwise, the column is a third of the width plus margins, and imageWidth (two
                // thirds of the capped 720 size) acts as a minimum content height. Example: at
                // width 900, 720 caps to 222, so imageWidth is 148. A 100-high header then gets
                // offsetY 24 above and below.
                double imageSizeX = GetBestImageSize(width, 720);
                imageWidth = 0.6666666666666666 * imageSizeX;
                double imageSizeY = width / 3;
                imageSize = imageSizeY + 2 * AppConstants.ContentMargin;
            }

            // Both labels get the width left after the image column and one content margin.
            var titleMeasure = TitleLabel.MeasureText(width - imageSize - AppConstants.ContentMargin, double.PositiveInfinity);
            var subTitleMeasure = SubtitleLabel.MeasureText(width - imageSize - AppConstants.ContentMargin, double.PositiveInfinity);

            double totalHeaderHeight = titleMeasure.Height + AppConstants.StandardSpace + subTitleMeasure.Height;

            double offsetY = 0;

            if (imageWidth > totalHeaderHeight)
            {
                offsetY = (imageWidth - totalHeaderHeight)/2;
            }

            double yPosition = AppConstants.ContentMargin;
            yPosition += offsetY;

            var titleBound = GetBounds(imageSize, yPosition, titleMeasure.Width, titleMeasure.Height);
            TitleLabel.Layout(titleBound);
            yPosition += titleMeasure.Height;

            yPosition += AppConstants.StandardSpace;

            var subTitleBound = GetBounds(imageSize, yPosition, subTitleMeasure.Width, subTitleMeasure.Height);
            SubtitleLabel.Layout(subTitleBound);
            yPosition += subTitleMeasure.Height;

            yPosition += offsetY;
            yPosition += AppConstants.ContentMargin;

            // The image fills its column, inset by StandardSpace on the top, left and bottom and
            // by ContentMargin toward the text, and spans the full computed height.
            var imageBound = GetBounds(AppConstants.StandardSpace, AppConstants.StandardSpace, imageSize - AppConstants.ContentMargin - AppConstants.StandardSpace, yPosition - 2 * AppConstants.StandardSpace);

            Image.Layout(imageBound);

            // Children are laid out on every call regardless of shouldLayout, and the height is
            // truncated to a whole number.
            return new Size(width, Math.Truncate(yPosition));
        }
    }
}

/*
 * List cell for a highlight item showing a title, an image, body text and a read-more button bound
 * to the item's command. The cell passes its binding context to the button, which copies the
 * item's values into its children. On small screens everything stacks in one column with the image
 * between title and text. On wider screens the text column takes three fifths of the width and the
 * image sits in the remaining two fifths, either vertically centred beside the text or, when
 * taller, setting the row height itself.
 */
using VelbeVik.Base;
using VelbeVik.Base.GenericCell;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Services.Language;
using VelbeVik.SubViews.Base;
using VelbeVik.SubViews.Products;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Image;
using VelbeVik.Utilities.Layout;
using VelbeVik.ViewModels;
using Xamarin.Forms;
using static VelbeVik.Utilities.FontStyleProvider;

namespace VelbeVik.Controls.AdHocEvent
{
    public class HighlightListCell : ViewCellBase
    {
        public HighlightListCell()
        {
            // viewButton is used again in OnBindingContextChanged to pass the context on.
            viewButton = new HighlightListButton();
            View = viewButton;
        }

        protected override void OnBindingContextChanged()
        {
            viewButton.BindingContext = BindingContext;
        }
    }

    public class HighlightListButton : TileButton2
    {
        private readonly FocalImageButton _image;
        private readonly ExtendedLabel _titleLabel;
        private readonly ExtendedLabel _textLabel;
        private readonly GoToButton _readButton;

        public HighlightListButton()
        {
            // The base TileButton2 children are removed first so only the four views added here
            // are shown.
            ClearAllViews();
            BackgroundColor = Colors.BackgroundColor();
            _titleLabel = new ExtendedLabel()
            {
                HorizontalTextAlignment = TextAlignment.Start,
                TextColor = Colors.BaseTextColor(),
                FontStyle = FSLarger
            };
            Children.Add(_titleLabel);
            _textLabel = new ExtendedLabel()
            {
                HorizontalTextAlignment = TextAlignment.Start,
                TextColor = Colors.BaseTextColor(),
                FontStyle = FSStandard
            };
            Children.Add(_textLabel);
            _readButton = new GoToButton()
            {
                Text = "AdHoc_ReadFullStory_Button".Localize(),
                WrapText = true,
                Icon = SvgImageProvider.ShowMoreIconSource,
                Margin = new Thickness(0, 0, 0, 0)
            };
            Children.Add(_readButton);

            _image = new FocalImageButton()
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                ScalingMode = ScalingModeKind.Fit
            };
            Children.Add(_image);
        }

        protected override void OnBindingContextChanged()
        {
            // Other binding contexts leave the previous values in place.
            if (BindingContext is SubViews.AdHocEvent.ViewModels.HighlightItem vm)
            {
                _titleLabel.Text = vm.Title;
                _textLabel.Text = vm.Text;
                _image.ImagePath = vm.ImagePath;
                _readButton.Command = vm.Command;
            }
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout,
            MeasureConstraint measureConstraint)
        {
            var isSmallScreen = AppConstants.IsSmallScreen;
            // Wide screens give the text column 3/5 of the width, e.g. 1000 → 600; small screens
            // use all of it.
            var contentWidth = isSmallScreen ? width : width * 3d / 5d;
            var margin = AppConstants.ContentMargin;


            double yOffset = margin;
            var size = _titleLabel.MeasureText(contentWidth - 2 * margin, double.PositiveInfinity);
            if (shouldLayout)
                _titleLabel.Layout(GetBounds(margin, yOffset, size.Width, size.Height));

            yOffset += size.Height + AppConstants.StandardSpace;

            if (isSmallScreen)
            {
                var imageWidth = contentWidth - 2 * margin;
                // Image height is 45 % of its width, e.g. 300 → 135.
                var imageHeight = 0.45 * imageWidth;
                if (shouldLayout)
                    _image.Layout(GetBounds(margin, yOffset, imageWidth, imageHeight));
                yOffset += imageHeight + AppConstants.StandardSpace;
            }

            var textSize = _textLabel.MeasureText(contentWidth - 2 * margin, double.PositiveInfinity);
            if (shouldLayout)
                _textLabel.Layout(GetBounds(margin, yOffset, textSize.Width, textSize.Height));
            yOffset += textSize.Height + AppConstants.StandardSpace;

            var readButtonSize =
                _readButton.GoodMeasure(contentWidth - 2 * margin, double.PositiveInfinity);
            if (shouldLayout)
                _readButton.Layout(GetBounds(margin, yOffset, readButtonSize.Width, readButtonSize.Height));
            // yOffset now holds the full height of the text column, including a bottom margin.
            yOffset += readButtonSize.Height + margin;

            if (!isSmallScreen)
            {
                // The image uses the other 2/5 of the width, e.g. 400, with height 0.55 × 400 =
                // 220.
                var imageSize = width - contentWidth;
                var imageHeight = 0.55 * imageSize;

                // When the image plus top and bottom margins is taller than the text column, it is
                // top-aligned one margin down and sets the cell height; e.g. 220 + 40 = 260
                // against a 200 text column gives height 260.
                if (imageHeight + 2 * margin > yOffset)
                {
                    if (shouldLayout)
                        _image.Layout(GetBounds(width - margin - imageSize, margin, imageSize, imageHeight));
                    return new Size(width, imageHeight + 2 * margin);
                }

                // Otherwise the image is centred vertically within the text column's height.
                if (shouldLayout)
                    _image.Layout(GetBounds(width - margin - imageSize, (yOffset - imageHeight) / 2, imageSize,
                        imageHeight));
            }

            // yOffset is the height of the text column, which includes its bottom margin.
            return new Size(width, yOffset);
        }
    }
}

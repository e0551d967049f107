/*
 * A tool tile: a bordered link button with a bold title, a subtitle and an optional square image
 * on the left. Binding a MyToolButtonStackItem fills the texts and image and wires its run command
 * with the tool item as parameter. Layout stacks the title over the subtitle beside the image and
 * acts as a pure measure pass when shouldLayout is false.
 */
using System;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.Buttons;
using VelbeVik.Controls.Other;
using VelbeVik.SubViews.Products.SubProduct;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;

namespace VelbeVik.Controls.Tools
{
    public class ToolItemTemplate : SubProductLinkButton
    {
        private readonly ExtendedLabel _subtitleLabel;
        private readonly FocalImageButton _image;

        public ToolItemTemplate()
        {
            DisplayTopBorder = true;
            DisplayRightBorder = true;
            TitleLabel.FontStyle = FontStyleProvider.FSStandardBold;
            TitleLabel.HorizontalTextAlignment = TextAlignment.Start;
            _subtitleLabel = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSStandardSingleLine,
                HorizontalTextAlignment = TextAlignment.Start,
            };
            Children.Add(_subtitleLabel);

            _image = new FocalImageButton
            {
                ScalingMode = ScalingModeKind.Fill
            };
            Children.Add(_image);
        }

        public string ImagePath
        {
            get => _image.ImagePath;
            set => _image.ImagePath = value;
        }

        public string Subtitle
        {
            get => _subtitleLabel.Text;
            set => _subtitleLabel.Text = value;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            // The check covers calls made before the constructor has assigned the label; small
            // screens get multi-line ellipsis and others single-line.
            if (_subtitleLabel != null)
            {
                _subtitleLabel.Ellipsis = AppConstants.IsSmallScreen ? EllipsisMode.MultiLineEllipsis : EllipsisMode.SingleLineEllipsis;
            }

            base.OnSizeAllocated(width, height);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (BindingContext is MyToolButtonStackItem item)
            {
                Text = item.Title;
                _subtitleLabel.Text = item.Subtitle;
                _image.ImagePath = item.ImagePath;
                Command = item.RunToolCommand;
                CommandParameter = item.ToolItem;
            }
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            bool hasImage = !string.IsNullOrEmpty(_image.ImagePath);

            double medium = AppConstants.StandardSpace;
            double doubleSpace = medium * 2;
            double imageSize = AppConstants.ButtonSize;
            // With an image the text starts after the image and a gap on each side, e.g. 44 + 16 *
            // 2 = 76; without one it starts at doubleSpace.
            double x = hasImage ? imageSize + doubleSpace * 2 : doubleSpace;

            // Text width leaves doubleSpace on the right; with the values in the comment above and
            // width 300 that is 300 - 76 - 16 = 208.
            var measure = width - x - doubleSpace;
            Size titleMeasure = TitleLabel.MeasureText(measure);

            Size subtitleMeasure = _subtitleLabel.MeasureText(measure);

            double y = doubleSpace;
            if (shouldLayout)
            {
                TitleLabel.Layout(GetBounds(x, y, titleMeasure.Width, titleMeasure.Height));
            }

            y += medium + titleMeasure.Height;

            if (shouldLayout)
            {
                // The subtitle gets all the height left below it minus the bottom gap, not just
                // its measured height.
                _subtitleLabel.Layout(GetBounds(x, y, subtitleMeasure.Width, height - y - doubleSpace));
            }

            y += subtitleMeasure.Height + doubleSpace;
            // The tile is never shorter than the image plus its padding: title 20 and subtitle 18
            // high give 16 + 8 + 20 + 18 + 16 = 78, which beats 44 + 32 = 76.
            var goodHeight = Math.Max(y, imageSize + 2 * doubleSpace);

            if (shouldLayout & hasImage)
            {
                _image.Layout(GetBounds(doubleSpace, doubleSpace, imageSize, imageSize));
            }

            return new Size(width, goodHeight);
        }
    }
}

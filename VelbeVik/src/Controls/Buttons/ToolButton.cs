/*
 * Draws a tile with an optional square image on the left and a bold title above a subtitle beside
 * it. Values come from the ImagePath and Subtitle properties or, when the binding context is a
 * MyToolButtonStackItem, are copied from it. OnGoodLayout measures and, when shouldLayout is set,
 * places the children in the same pass, and an empty image path removes the room kept for the
 * image.
 */
using System;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.Other;
using VelbeVik.Services.Utilities;
using VelbeVik.SubViews.Products;
using VelbeVik.SubViews.Products.SubProduct;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;

namespace VelbeVik.Controls.Buttons
{
    public class ToolButton : SubProductLinkButton
    {
        private readonly FocalImageButton _image;
        private readonly ExtendedLabel _subtitleLabel;

        public ToolButton()
        {
            TitleLabel.FontStyle = FontStyleProvider.FSStandardBold;
            TitleLabel.HorizontalTextAlignment = TextAlignment.Start;


            _subtitleLabel = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSStandardSingleLine,
                HorizontalTextAlignment = TextAlignment.Start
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

        #region Layout

        /// <summary>
        /// The subtitle is cut to one line with an ellipsis only on small screens, and the mode is
        /// set before base handling runs; the null check skips this while the label does not exist
        /// yet.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            if (_subtitleLabel != null)
            {
                _subtitleLabel.Ellipsis = AppConstants.IsSmallScreen ? EllipsisMode.SingleLineEllipsis : EllipsisMode.None;
            }

            base.OnSizeAllocated(width, height);
        }

        /// <summary>
        /// Any context of another type leaves the current title, subtitle and image as they are.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            var context = BindingContext as MyToolButtonStackItem;

            if (context == null)
            {
                return;
            }

            Text = context.Title;
            _subtitleLabel.Text = context.Subtitle;
            _image.ImagePath = context.ImagePath;
        }

        /// <summary>
        /// Example with StandardSpace 5 and ButtonSize 40: space is 10, so with an image the text
        /// starts at 40 + 20 = 60 and on width 300 gets 300 - 60 - 10 = 230 wide; without an image
        /// it starts at 10.
        /// </summary>
        protected override Size OnGoodLayout(double width, double height, bool shouldLayout,
            MeasureConstraint measureConstraint)
        {
            var showImage = !string.IsNullOrEmpty(_image.ImagePath);

            double standardSpace = AppConstants.StandardSpace;

            var space = standardSpace * 2;

            var imageSize = AppConstants.ButtonSize;
            var textLeftMargin = showImage ? imageSize + space * 2 : space;

            var textWidth = width - textLeftMargin - space;

            var titleMeasureSize = TitleLabel.MeasureText(textWidth, double.PositiveInfinity);
            var subtitleMeasureSize = _subtitleLabel.MeasureText(textWidth, double.PositiveInfinity);

            var y = space;


            if (shouldLayout) TitleLabel.Layout(GetBounds(textLeftMargin, y, titleMeasureSize.Width, titleMeasureSize.Height));

            // A title 20 high moves y from 10 to 35, and the subtitle is then given all the height
            // left above the bottom padding, not just its measured height.
            y += standardSpace + titleMeasureSize.Height;

            if (shouldLayout)
                _subtitleLabel.Layout(GetBounds(textLeftMargin, y,
                    subtitleMeasureSize.Width, height - y - space));

            y += subtitleMeasureSize.Height + space;

            // The tile is at least as tall as the image plus top and bottom padding: a 15-high
            // subtitle ends y at 35 + 15 + 10 = 60, and max(60, 40 + 20) gives 60.
            var realHeight = Math.Max(y, imageSize + 2 * space);

            if (shouldLayout & showImage) _image.Layout(GetBounds(space, space, imageSize, imageSize));

            return new Size(width, realHeight);
        }

        #endregion
    }
}

/*
 * A tile that draws one product comment: a star rating and its formatted date on the first line,
 * and the comment text below. Binding to a ProductComment copies the text, date and rating into
 * the three children. OnGoodLayout places them and returns the total height. The date and comment
 * labels are laid out only when shouldLayout is true, so the same pass also serves as a plain
 * measurement, while the stars box is laid out either way.
 */
using System.Globalization;
using static DRAVEVIO.DRASALIN.Common.Helper.DateTimeExtensions;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Services.ProductComments;
using static VelbeVik.Utilities.Extensions;
using VelbeVik.Utilities.Layout;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Products.SubProduct
{
    /// <summary>
    /// Representation of product comment
    /// </summary>
    public class SubProductDetailCommentButton : TileButton2
    {
        private readonly ExtendedLabel _commentDateLabel;

        private readonly ExtendedLabel _commentLabel;

        private readonly SubProductDetailCommentStarsBox _starsBox;

        /// <summary>
        /// Initializes a new instance of the <see cref="SubProductDetailCommentButton" /> class.
        /// </summary>
        public SubProductDetailCommentButton()
        {
            _starsBox = new SubProductDetailCommentStarsBox(AppConstants.ImageStarSizeMedium);
            
            Children.Add(_starsBox);

            _commentDateLabel = new ExtendedLabel
            {
                FontStyle = Utilities.FontStyleProvider.FSStandardSingleLine,
            };

            Children.Add(_commentDateLabel);

            _commentLabel = new ExtendedLabel
            {
                FontStyle = Utilities.FontStyleProvider.FSStandard,
                TextColor = Colors.BaseTextColor(),
            };

            Children.Add(_commentLabel);
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            double margin = AppConstants.ContentMargin;

            double top = AppConstants.StandardSpace;

            SizeRequest iconSize = _starsBox.Measure(width, double.PositiveInfinity);
            _starsBox.Layout(GetBounds(0, top, iconSize.Request.Width, iconSize.Request.Height));
            Size dateSize = _commentDateLabel.MeasureText(width, double.PositiveInfinity);
            // The date starts one content margin to the right of the stars.
            double dateOffset = iconSize.Request.Width + margin;
            if (shouldLayout)
                _commentDateLabel.Layout(GetBounds(dateOffset, top, dateSize.Width, dateSize.Height));

            // For example, with space 8, stars 20 high and a date 18 high, top becomes 8 + 20 =
            // 28, and then 44 after the double space.
            top += System.Math.Max(dateSize.Height, iconSize.Request.Height);
            top += AppConstants.StandardSpace * 2;

            // The text is measured at width minus two margins but placed at x 0. Continuing the
            // example, a comment 60 high gives 104 and a final height of 128.
            Size commentSize = _commentLabel.MeasureText(width - 2 * margin, double.PositiveInfinity);
            if (shouldLayout)
                _commentLabel.Layout(GetBounds(0, top, commentSize.Width, commentSize.Height));

            top += commentSize.Height;
            top += AppConstants.StandardSpace * 3;

            return new Size(width, top);
        }

        protected override void OnBindingContextChanged()
        {
            // Other contexts leave the previous comment, date and stars in place.
            if (!(BindingContext is ProductComment item))
            {
                return;
            }

            _commentLabel.Text = item.Comment;
            // "g" is the general short date and short time pattern, taken from the culture set as
            // DefaultThreadCurrentUICulture.
            _commentDateLabel.Text = item.CommentDate.SafeToString("g", CultureInfo.DefaultThreadCurrentUICulture);
            _starsBox.Rating = item.Rating;
        }
    }
}

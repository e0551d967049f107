/*
 * Shows a product's rating summary in a framed tile: the average rating with stars and a comment
 * count, three sub-ratings, a header, up to three comment buttons, and two links. The constructor
 * creates the fixed labels. Binding a SubProductDetailViewModel fills their texts and creates the
 * stars box, the comment buttons and the links. OnGoodLayout stacks everything top to bottom,
 * wrapping the sub-ratings when they don't fit, and Draw paints a border. Layout uses the views
 * created on binding, so a view model must be bound before the first layout.
 */
using VelbeVik.Controls.BasicControls;
using VelbeVik.Services.Language;
using VelbeVik.Services.ProductComments;
using VelbeVik.Utilities;
using static VelbeVik.Utilities.Extensions;
using VelbeVik.Utilities.Image;
using VelbeVik.Utilities.Layout;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Products.SubProduct
{
    [SuppressMessage("Usage", "CA2214:Do not call overridable methods in constructors", Justification = "<Waiting>")]
    public class SubProductDetailComments : TileButton2
    {
        /// <summary>
        /// Comment buttons in stacking order. A new list is made on each binding, and it holds at
        /// most three entries.
        /// </summary>
        private IList<SubProductDetailCommentButton> _comments;
        private ExtendedLabel _commentsCountLabel;
        private GoToButton _poweredByVoltimumLink;
        private ExtendedLabel _ratingFunctionalityLabel;
        private ExtendedLabel _ratingInstallationLabel;
        private ExtendedLabel _ratingLabel;
        private ExtendedLabel _ratingPriceLabel;
        private GoToButton _showAllCommentsLink;
        private SubProductDetailCommentStarsBox _starsBox;
        private ExtendedLabel _userCommentsLabel;

        /// <summary>
        /// Only the views that don't depend on data are created here. The user comments header gets
        /// its final localized text now, while the other texts wait for a binding.
        /// </summary>
        public SubProductDetailComments()
        {
            ClearAllViews();
            InitializeLabels();
        }

        protected override bool IsDrawable { get { return true; } }

        /// <summary>
        /// Set on binding. When it is false, OnGoodLayout returns before placing the show-all link,
        /// and that link's height is not counted.
        /// </summary>
        private bool ProductHasMoreThanThreeComments { get; set; }

        /// <summary>
        /// The base drawing comes first so that the frame is painted over it.
        /// </summary>
        public override void Draw(object sender, SKPaintSurfaceEventArgs e)
        {
            base.Draw(sender, e);
            DrawFrame(e);
        }

        /// <summary>
        /// Any other context, including null, returns early and leaves the views unchanged. The
        /// stars box and links are created here because they take the rating and commands from the
        /// view model.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            var context = BindingContext as SubProductDetailViewModel;
            if (context == null)
            {
                return;
            }

            InitializeStarsBox(context);
            InitializeLabelsText(context);

            _comments = new List<SubProductDetailCommentButton>();

            foreach (var comment in context.ProductCommentInfo.ProductComments.Take(3))
            {
                AddComment(comment);
            }

            // Counts the whole sequence. With five comments, three are shown and the flag is true.
            // With exactly three, it is false and no show-all link is laid out.
            ProductHasMoreThanThreeComments = context.ProductCommentInfo.ProductComments.Count() > 3;

            SetLinks(context);
        }

        /// <summary>
        /// Every child is measured on each pass but positioned only when shouldLayout is set, so
        /// one routine serves both measuring and arranging. y accumulates the height, and the
        /// result is the full width by that height.
        /// </summary>
        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            float space = AppConstants.StandardSpace;
            var diagonalMargin = AppConstants.ContentMargin;
            double y = AppConstants.ContentMargin;

            var voltimumLinkSize = _poweredByVoltimumLink.GoodMeasure(width - (2 * space), double.PositiveInfinity, MeasureConstraint.Width);
            if (shouldLayout)
            {
                // Right-aligned in the top corner, one content margin from the right edge and two
                // standard spaces from the top.
                _poweredByVoltimumLink.Layout(GetBounds(width - voltimumLinkSize.Width - diagonalMargin, 2 * space, voltimumLinkSize.Width, voltimumLinkSize.Height));
            }

            y += diagonalMargin;
            var ratingLabelSize = _ratingLabel.MeasureText(width - (2 * space), double.PositiveInfinity);
            if (shouldLayout)
            {
                _ratingLabel.Layout(GetBounds(diagonalMargin, y, ratingLabelSize.Width, ratingLabelSize.Height));
            }

            var starsBoxSize = _starsBox.GoodMeasure(width - space, double.PositiveInfinity, MeasureConstraint.Width);
            // The stars share the rating label's row, one extra margin to its right. The comment
            // count reuses this x so that both line up.
            double x = ratingLabelSize.Width + (2 * diagonalMargin);
            if (shouldLayout)
            {
                _starsBox.Layout(GetBounds(x, y, starsBoxSize.Width, starsBoxSize.Height));
            }

            var commentsSizeLabel = _commentsCountLabel.MeasureText(width - (2 * space), double.PositiveInfinity);
            if (shouldLayout)
            {
                // Measured from the tile's top rather than from y: the rating label's height plus
                // one margin and two spaces.
                double secondLineY = ratingLabelSize.Height + diagonalMargin + (2 * space);
                _commentsCountLabel.Layout(GetBounds(x, secondLineY, commentsSizeLabel.Width, commentsSizeLabel.Height));
            }

            y += ratingLabelSize.Height;
            y += diagonalMargin;

            Size ratingFunctionalitySize = _ratingFunctionalityLabel.MeasureText(width, double.PositiveInfinity);
            Size ratingInstallationLabelSize = _ratingInstallationLabel.MeasureText(width, double.PositiveInfinity);
            Size ratingPriceSize = _ratingPriceLabel.MeasureText(width, double.PositiveInfinity);

            if (shouldLayout)
            {
                _ratingFunctionalityLabel.Layout(GetBounds(diagonalMargin, y, ratingFunctionalitySize.Width, ratingFunctionalitySize.Height));
            }

            // Single-row positions. Installation starts after the functionality label and a margin
            // gap, and price starts after both labels with three margins in total.
            double ratingInstallationX = ratingFunctionalitySize.Width + (2 * diagonalMargin);
            double ratingpriceX = ratingFunctionalitySize.Width + ratingInstallationLabelSize.Width + (3 * diagonalMargin);

            double secondY = y;
            double thirdY = y;

            // Wraps when the margin plus both x positions exceed the width. With a margin of 10
            // and labels 100 and 120 wide, the x values are 120 and 250 and the sum is 380, so a
            // tile 360 wide puts each sub-rating on its own line.
            if ((diagonalMargin + ratingInstallationX + ratingpriceX) > width)
            {
                //  new line
                ratingInstallationX = diagonalMargin;
                // When wrapped, each sub-rating starts at the left margin with two spaces between
                // lines, and y ends two spaces below the price label.
                ratingpriceX = diagonalMargin;

                secondY = y + ratingFunctionalitySize.Height + (2 * space);
                y += ratingFunctionalitySize.Height;
                y += (2 * space);

                thirdY = y + ratingInstallationLabelSize.Height + (2 * space);
                y = thirdY + ratingPriceSize.Height;
                y += (2 * space);
            }
            else
            {
                // On one row all three labels share y, so only the functionality label's height
                // advances it.
                y += ratingFunctionalitySize.Height;
            }

            y += diagonalMargin;

            if (shouldLayout)
            {
                _ratingInstallationLabel.Layout(GetBounds(ratingInstallationX, secondY, ratingInstallationLabelSize.Width, ratingInstallationLabelSize.Height));
                _ratingPriceLabel.Layout(GetBounds(ratingpriceX, thirdY, ratingPriceSize.Width, ratingPriceSize.Height));
            }

            var userCommentsSize = _userCommentsLabel.MeasureText(width, double.PositiveInfinity);
            if (shouldLayout)
            {
                _userCommentsLabel.Layout(GetBounds(diagonalMargin, y, userCommentsSize.Width, userCommentsSize.Height));
            }

            // The header height and a margin are added after the header, so the first comment
            // starts one margin below the header's bottom.
            y += userCommentsSize.Height;
            y += diagonalMargin;

            // Each comment gets the width minus one margin, starts at the left margin and is
            // followed by a gap of two spaces.
            foreach (var comment in _comments)
            {
                Size commentSize = comment.GoodMeasure(width - diagonalMargin, double.PositiveInfinity, MeasureConstraint.Width);
                if (shouldLayout)
                {
                    comment.Layout(GetBounds(diagonalMargin, y, commentSize.Width, commentSize.Height));
                }

                y += commentSize.Height;
                y += (2 * space);
            }

            // Without the link, the height ends after the last comment's gap, with no bottom
            // margin.
            if (!ProductHasMoreThanThreeComments)
            {
                return new Size(width, y);
            }

            // The show-all link gets one margin above and one below.
            y += diagonalMargin;

            var showMoreLinkSize = _showAllCommentsLink.GoodMeasure(width, double.PositiveInfinity, MeasureConstraint.Width);
            if (shouldLayout)
            {
                _showAllCommentsLink.Layout(GetBounds(diagonalMargin, y, showMoreLinkSize.Width, showMoreLinkSize.Height));
            }

            y += showMoreLinkSize.Height;
            y += diagonalMargin;

            return new Size(width, y);
        }

        /// <summary>
        /// The three sub-rating labels share the icon font and the light gray colour. Each label is
        /// added to Children only here, so a binding changes only their text.
        /// </summary>
        private void InitializeLabels()
        {
            _ratingLabel = new ExtendedLabel()
            {
                FontStyle = FontStyleProvider.FSPresentationTitle,
                TextColor = Colors.BaseTextColor(),
                HorizontalTextAlignment = TextAlignment.Start
            };

            _commentsCountLabel = new ExtendedLabel()
            {
                FontStyle = FontStyleProvider.FSStandard,
                TextColor = Colors.BaseTextColor(),
                HorizontalTextAlignment = TextAlignment.Start
            };

            _ratingFunctionalityLabel = new ExtendedLabel()
            {
                FontStyle = FontStyleProvider.FSIcon,
                TextColor = Colors.LightGrayTextColor(),
                HorizontalTextAlignment = TextAlignment.Start
            };

            _ratingInstallationLabel = new ExtendedLabel()
            {
                FontStyle = FontStyleProvider.FSIcon,
                TextColor = Colors.LightGrayTextColor(),
                HorizontalTextAlignment = TextAlignment.Start
            };

            _ratingPriceLabel = new ExtendedLabel()
            {
                FontStyle = FontStyleProvider.FSIcon,
                TextColor = Colors.LightGrayTextColor(),
                HorizontalTextAlignment = TextAlignment.Start
            };

            _userCommentsLabel = new ExtendedLabel()
            {
                FontStyle = FontStyleProvider.FSStandardToUpper,
                TextColor = Colors.BaseTextColor(),
                HorizontalTextAlignment = TextAlignment.Start,
                Text = "CommentsRating_UserCommentsHeader".Localize()
            };

            Children.Add(_ratingLabel);
            Children.Add(_commentsCountLabel);
            Children.Add(_ratingFunctionalityLabel);
            Children.Add(_ratingInstallationLabel);
            Children.Add(_ratingPriceLabel);
            Children.Add(_userCommentsLabel);
        }

        /// <summary>
        /// The count reads as the number, a space and a localized suffix. Each sub-rating reads as
        /// a localized caption, a colon, a space and the average value.
        /// </summary>
        private void InitializeLabelsText(SubProductDetailViewModel context)
        {
            _ratingLabel.Text = context.ProductCommentInfo.AverageRatingDisplay;
            _commentsCountLabel.Text = context.ProductCommentInfo.CommentsCount + " " + "CommentsRating_AllCommentsCount".Localize();
            _ratingFunctionalityLabel.Text = "CommentRating_Functionality".Localize() + ": " + context.ProductCommentInfo.AverageRatingFunctionality;
            _ratingInstallationLabel.Text = "CommentsRating_EasyOfInstall".Localize() + ": " + context.ProductCommentInfo.AverageRatingInstallation;
            _ratingPriceLabel.Text = "CommentsRating_Price".Localize() + ": " + context.ProductCommentInfo.AverageRatingPrice;
        }

        /// <summary>
        /// Rating goes through the property setter, so its 0.2 threshold applies: an average of 0.2
        /// or below is not stored, and the stars keep their initial state.
        /// </summary>
        private void InitializeStarsBox(SubProductDetailViewModel context)
        {
            _starsBox = new SubProductDetailCommentStarsBox(AppConstants.ImageStarSizeLarge)
            {
                Rating = context.ProductCommentInfo.AverageRating
            };

            Children.Add(_starsBox);
        }

        /// <summary>
        /// Both links run view model commands. The powered-by link is always laid out, and the
        /// show-all link only when there are more than three comments.
        /// </summary>
        private void SetLinks(SubProductDetailViewModel context)
        {
            _poweredByVoltimumLink = new GoToButton
            {
                FontStyle = FontStyleProvider.FSStandard,
                TextColor = Colors.LightGrayTextColor(),
                Text = "CommentRaiting_PoweredBy".Localize(),
                Command = context.GoToVoltimumCommentsCommand
            };

            Children.Add(_poweredByVoltimumLink);

            _showAllCommentsLink = new GoToButton()
            {
                Icon = SvgImageProvider.ShowMoreIconSource,
                BackgroundColor = Color.Transparent,
                TextColor = Colors.BaseTextColor(),
                Command = context.GoToCommentsListCommand,
                FontStyle = FontStyleProvider.FSStandard,
                Text = "CommentsRating_ShowAllComments".Localize()
            };

            Children.Add(_showAllCommentsLink);
        }

        /// <summary>
        /// The comment becomes the button's binding context. Its place in _comments sets its
        /// position in the stack, and adding it to Children makes it part of the tile.
        /// </summary>
        private void AddComment(ProductComment comment)
        {
            var item = new SubProductDetailCommentButton
            {
                BindingContext = comment
            };

            _comments.Add(item);

            Children.Add(item);
        }

        /// <summary>
        /// Draws the four edges of the whole surface rectangle in dark gray. The right and bottom
        /// edges use Right - 1 and Bottom - 1, which are the last pixel column and row inside the
        /// rectangle.
        /// </summary>
        private static void DrawFrame(SKPaintSurfaceEventArgs e)
        {
            var paint = Colors.GrayDark.ToSKColor().ToPaint(SKPaintStyle.StrokeAndFill, 1);
            e.Surface.Canvas.DrawLine(new SKPoint(e.Info.Rect.Left, e.Info.Rect.Top), new SKPoint(e.Info.Rect.Right - 1, e.Info.Rect.Top), paint);
            e.Surface.Canvas.DrawLine(new SKPoint(e.Info.Rect.Right - 1, e.Info.Rect.Top), new SKPoint(e.Info.Rect.Right - 1, e.Info.Rect.Bottom), paint);
            e.Surface.Canvas.DrawLine(new SKPoint(e.Info.Rect.Right - 1, e.Info.Rect.Bottom - 1), new SKPoint(e.Info.Rect.Left, e.Info.Rect.Bottom - 1), paint);
            e.Surface.Canvas.DrawLine(new SKPoint(e.Info.Rect.Left, e.Info.Rect.Bottom - 1), new SKPoint(e.Info.Rect.Left, e.Info.Rect.Top), paint);
        }
    }
}

/*
 * Lays out and paints one webinar row of a table: four labels sit side by side, each sized by one
 * of two sizing passes and then placed at running x offsets. OnGoodLayout picks the small-screen
 * pass (fixed side columns, the title takes the rest) or the wide pass (fractions of the list
 * width). Either pass fills the cached size fields that the placement code reads next, so sizing
 * always runs before placement. Setting a binding context fills the label texts and the title's
 * tap command, and Draw paints the separator line under the row.
 */
using System.Linq;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Controls.Other;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace VelbeVik.SubViews.WebinarsAndCaseStudy
{
    /// <summary>
    /// One table row for a webinar, with title, segment, date and language columns.
    /// </summary>
    public class WebinarCellButton : TileButtonBase2
    {
        /// <summary>
        /// Wide-screen shares as fractions: 0.7 + 0.14 + 0.14 + 0.07 = 1.05. The columns therefore
        /// span more than the list width.
        /// </summary>
        private const double
            WebinarTitleLabelWidthPercent = 0.7,
            SegmentLabelWidthPercent = 0.14,
            DateLabelWidthPercent = 0.14,
            LanguageLabelWidthPercent = 0.07;

        /// <summary>
        /// Small-screen fixed widths. The title gets the remainder, for example 360 - 80 - 80 - 65
        /// = 135.
        /// </summary>
        private const int
            SegmentLabelWidthSmallScreen = 80,
            DateLabelWidthSmallScreen = 80,
            LanguageLabelWidthSmallScreen = 65;

        /// <summary>
        /// These cached sizes are shared between a sizing pass and the placement code in
        /// OnGoodLayout. Each holds the measured height and the column width that replaced the
        /// measured width. They are recomputed on every layout call.
        /// </summary>
        private Size _dateLabelSize;
        private Size _languageLabelSize;
        /// <summary>
        /// Set by OnGoodLayout before either sizing pass reads it. For example, width 400 on a
        /// small screen with a standard space of 8 gives 400 - 32 = 368.
        /// </summary>
        private double _listWidth;
        private Size _segmentLabelSize;
        private Size _webinarTitleLabelSize;
        /// <summary>
        /// Created once in the constructor and reused for every item bound to this row, so only
        /// their texts and the title's tap recognizer change between bindings.
        /// </summary>
        protected ExtendedLabel DateLabel;
        protected ExtendedLabel LanguageLabel;
        protected ExtendedLabel SegmentLabel;
        protected ExtendedLabel WebinarTitleLabel;


        /// <summary>
        /// Every other member reads the label fields without null checks, so InitializeLabels has
        /// to run here before any binding or layout happens.
        /// </summary>
        public WebinarCellButton()
        {
            ClearAllViews();
            InitializeLabels();
        }

        protected override bool IsDrawable => true;


        /// <summary>
        /// Rows are recycled, so the tap handler is replaced rather than added again.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            // Any other context, including null, returns early and leaves the text and tap command
            // of the previously bound item on the labels.
            var viewItem = BindingContext as WebinarViewItem;
            if (viewItem == null)
            {
                return;
            }

            // The new texts only affect the label sizes at the next layout pass, because the sizes
            // are measured there.
            WebinarTitleLabel.Text = viewItem.Item.Title;
            SegmentLabel.Text = viewItem.Item.Segment;
            DateLabel.Text = viewItem.Item.Date;
            LanguageLabel.Text = viewItem.Item.Language;

            // With a recycled row, clearing first leaves exactly one tap recognizer on the title,
            // so a tap runs only the current item's ShowCommand.
            WebinarTitleLabel.GestureRecognizers.Clear();
            WebinarTitleLabel.GestureRecognizers.Add(new TapGestureRecognizer {Command = viewItem.ShowCommand});
        }

        /// <summary>
        /// Same measure-then-place scheme as the case study row, with single gaps between all
        /// columns.
        /// </summary>
        protected override Size OnGoodLayout(
            double width,
            double height,
            bool shouldLayout,
            MeasureConstraint measureConstraint)
        {
            // These values are read on every call, so a change in the screen class or dashboard
            // mode shows at the next layout.
            var isSmallScreen = AppConstants.IsSmallScreen;
            var margin = AppConstants.ContentMargin;
            var space = AppConstants.StandardSpace;
            // The China dashboard doubles the top offset of every label.
            var dashboardSpace = AppConstants.IsChinaDashboard ? 2* space : space;

            // Setting maximum allowed width of the Control size.
            _listWidth = width - (isSmallScreen
                                     ? 4 * space
                                     : 2.5 * margin);

            // Both helpers fill all four cached sizes as well as returning the row height, and the
            // placement below depends on that.
            var heightOfRow = isSmallScreen
                                  ? SetLabelsWidthForSmallScreenAndGetHeightOfRow()
                                  : SetLabelsWidthByPercentAndGetHeightOfRow();

            // Each label's top is dashboardSpace plus half the gap to the tallest label. For
            // example, with a row height of 40, a label of 20 and a space of 8, the top is 8 + 10
            // = 18.
            var left = 0d;
            if (shouldLayout)
            {
                //Layout all labels only when we have to.
                WebinarTitleLabel.Layout(GetBounds(
                                             left,
                                             dashboardSpace + (heightOfRow - _webinarTitleLabelSize.Height) / 2,
                                             _webinarTitleLabelSize.Width,
                                             _webinarTitleLabelSize.Height));
            }
            // The x offset advances even when shouldLayout is false. In that case nothing is
            // placed, and the offsets have no effect on the returned size.
            left += _webinarTitleLabelSize.Width + space;
            if (shouldLayout)
            {
                SegmentLabel.Layout(GetBounds(
                                        left,
                                        dashboardSpace + (heightOfRow - _segmentLabelSize.Height) / 2,
                                        _segmentLabelSize.Width,
                                        _segmentLabelSize.Height));
            }
            left += _segmentLabelSize.Width + space;
            if (shouldLayout)
            {
                DateLabel.Layout(GetBounds(
                                     left,
                                     dashboardSpace + (heightOfRow - _dateLabelSize.Height) / 2,
                                     _dateLabelSize.Width,
                                     _dateLabelSize.Height));
            }
            left += _dateLabelSize.Width + space;
            if (shouldLayout)
            {
                LanguageLabel.Layout(GetBounds(
                                         left,
                                         dashboardSpace + (heightOfRow - _languageLabelSize.Height) / 2,
                                         _languageLabelSize.Width,
                                         _languageLabelSize.Height));
            }

            //The greatest height is taken as the height for the tile.
            var heightModifier = AppConstants.IsChinaDashboard ? 4* space : 2.5 * space;
            // The width is always the width that was passed in. With a row height of 40 and a
            // space of 8 the tile is 40 + 20 = 60 tall, or 40 + 32 = 72 on the China dashboard.
            return new Size(width, heightOfRow + heightModifier);
        }


        /// <summary>
        /// Measures each label at its share of the list width. For example, a list width of 1000
        /// gives columns of 700, 140, 140 and 70.
        /// </summary>
        private double SetLabelsWidthByPercentAndGetHeightOfRow()
        {
            _webinarTitleLabelSize = WebinarTitleLabel.Measure(
                                                      _listWidth * WebinarTitleLabelWidthPercent,
                                                      double.PositiveInfinity,
                                                      MeasureFlags.None)
                                                  .Request;
            _segmentLabelSize = SegmentLabel.Measure(
                                                _listWidth * SegmentLabelWidthPercent,
                                                double.PositiveInfinity,
                                                MeasureFlags.None)
                                            .Request;
            _dateLabelSize = DateLabel.Measure(
                                          _listWidth * DateLabelWidthPercent,
                                          double.PositiveInfinity,
                                          MeasureFlags.None)
                                      .Request;
            _languageLabelSize = LanguageLabel.Measure(
                                                  _listWidth * LanguageLabelWidthPercent,
                                                  double.PositiveInfinity,
                                                  MeasureFlags.None)
                                              .Request;

            // Labels shorter than this tallest height are centred vertically within it during
            // placement.
            var heightOfRow = new[]
            {
                _webinarTitleLabelSize.Height,
                _segmentLabelSize.Height,
                _dateLabelSize.Height,
                _languageLabelSize.Height
            }.Max();

            // Set the height and width for each label.
            _webinarTitleLabelSize.Width = _listWidth * WebinarTitleLabelWidthPercent;
            // The measured widths are replaced by the column widths and only the measured heights
            // are kept, so every row starts its columns at the same x positions whatever its text.
            _segmentLabelSize.Width = _listWidth * SegmentLabelWidthPercent;
            _dateLabelSize.Width = _listWidth * DateLabelWidthPercent;
            _languageLabelSize.Width = _listWidth * LanguageLabelWidthPercent;
            return heightOfRow;
        }

        /// <summary>
        /// All four labels are measured before the maximum is taken, so wrapped text in any column,
        /// including the remainder-width title, can make the row taller.
        /// </summary>
        private double SetLabelsWidthForSmallScreenAndGetHeightOfRow()
        {
            // The title is measured against the width left after the fixed columns, so that its
            // wrapped height counts toward the row height.
            _webinarTitleLabelSize = WebinarTitleLabel.Measure(
                                                      _listWidth - SegmentLabelWidthSmallScreen -
                                                      DateLabelWidthSmallScreen -
                                                      LanguageLabelWidthSmallScreen,
                                                      double.PositiveInfinity,
                                                      MeasureFlags.None)
                                                  .Request;
            // The side columns are measured at their fixed widths no matter how wide the list is.
            _segmentLabelSize = SegmentLabel.Measure(
                                                SegmentLabelWidthSmallScreen,
                                                double.PositiveInfinity,
                                                MeasureFlags.None)
                                            .Request;
            _dateLabelSize = DateLabel.Measure(
                                          DateLabelWidthSmallScreen,
                                          double.PositiveInfinity,
                                          MeasureFlags.None)
                                      .Request;
            _languageLabelSize = LanguageLabel.Measure(
                                                  LanguageLabelWidthSmallScreen,
                                                  double.PositiveInfinity,
                                                  MeasureFlags.None)
                                              .Request;

            var heightOfRow = new[]
            {
                _webinarTitleLabelSize.Height,
                _segmentLabelSize.Height,
                _dateLabelSize.Height,
                _languageLabelSize.Height
            }.Max();

            // Set the width for each label.
            _segmentLabelSize.Width = SegmentLabelWidthSmallScreen;
            // The fixed widths overwrite the measured ones, keeping the columns aligned across
            // rows the same way as in the wide-screen pass.
            _dateLabelSize.Width = DateLabelWidthSmallScreen;
            _languageLabelSize.Width = LanguageLabelWidthSmallScreen;

            // The title width is the list width minus the fixed columns. It can turn negative if
            // the list is narrower than 225.
            _webinarTitleLabelSize.Width = _listWidth - _segmentLabelSize.Width - _dateLabelSize.Width -
                                           _languageLabelSize.Width;
            // The caller adds vertical padding to this height to get the tile height.
            return heightOfRow;
        }

        /// <summary>
        /// The title and segment wrap and clip long text over several lines, and the title is
        /// underlined because it carries the tap command. The date and language labels set no
        /// ellipsis mode.
        /// </summary>
        private void InitializeLabels()
        {
            WebinarTitleLabel = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSListViewItem,
                TextColor = Colors.BaseTextColor(),
                TextDecorations = TextDecorations.Underline,
                Ellipsis = EllipsisMode.MultiLineClip,
                VerticalTextAlignment = TextAlignment.Center
            };
            SegmentLabel = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSListViewItem,
                TextColor = Colors.BaseTextColor(),
                Ellipsis = EllipsisMode.MultiLineClip,
                VerticalTextAlignment = TextAlignment.Center
            };
            DateLabel = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSListViewItem,
                TextColor = Colors.BaseTextColor(),
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center
            };
            LanguageLabel = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSListViewItem,
                TextColor = Colors.BaseTextColor(),
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center
            };
            // Children are added in this order, but x positions come only from OnGoodLayout, so
            // the order does not change where the labels appear.
            Children.Add(WebinarTitleLabel);
            Children.Add(SegmentLabel);
            Children.Add(DateLabel);
            Children.Add(LanguageLabel);
        }

        /// <summary>
        /// Clears the tile and draws the bottom separator line.
        /// </summary>
        public override void Draw(object sender, SKPaintSurfaceEventArgs e)
        {
            // SKColors.Empty has all channels at zero, so the tile is cleared to transparent and
            // whatever is behind it shows through.
            e.Surface.Canvas.Clear(SKColors.Empty);

            // The line is drawn one pixel above Rect.Bottom so that it falls on the last pixel row
            // inside the surface.
            e.Surface.Canvas.DrawLine(
                new SKPoint(e.Info.Rect.Left, e.Info.Rect.Bottom - 1),
                new SKPoint(e.Info.Rect.Right, e.Info.Rect.Bottom - 1),
                Colors.BorderColor().ToSKColor().ToPaint());
        }
    }
}

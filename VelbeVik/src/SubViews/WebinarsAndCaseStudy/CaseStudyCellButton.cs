/*
 * Lays out one row of a four-column case-study table and draws a divider line under it. The
 * columns are title (an underlined, tappable link), industry, digital solution and country. On
 * each layout pass OnGoodLayout works out the usable width and picks a sizing helper for the
 * screen class. That helper measures each label, stores its size in the size fields and returns
 * the row height. OnGoodLayout then places the labels left to right from those fields.
 * OnBindingContextChanged fills the labels from a CaseStudyViewItem and wires the title tap to its
 * ShowCommand.
 */
using System.Linq;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Controls.Other;
using VelbeVik.Services.CaseStudies;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace VelbeVik.SubViews.WebinarsAndCaseStudy
{
    public class CaseStudyCellButton : TileButtonBase2
    {
        /// <summary>
        /// On wide screens the columns take fixed shares of the usable width, and the four shares
        /// add up to 100 percent; e.g. a usable width of 960 gives 576, 192, 96 and 96.
        /// </summary>
        private const int TitleLinkLabelWidthPercent = 60;

        private const int IndustryLabelWidthPercent = 20;
        private const int IsDigitalSolutionLabelWidthPercent = 10;
        private const int CountryLabelWidthPercent = 10;

        /// <summary>
        /// On small screens the three right-hand columns have fixed widths that add up to 220, and
        /// the title column takes whatever width is left.
        /// </summary>
        private const int
            IndustryLabelWidthSmallScreen = 80,
            IsDigitalSolutionLabelWidthSmallScreen = 70,
            CountryLabelWidthSmallScreen = 70;

        private Size _countryLabelSize;

        private Size _industryLabelSize;
        private Size _isDigitalSolutionLabelSize;
        /// <summary>
        /// Usable row width. OnGoodLayout sets it before calling either sizing helper, and both
        /// helpers read it.
        /// </summary>
        private double _listWidth;
        private Size _titleLinkLabelSize;
        protected ExtendedLabel CountryLabel;

        protected ExtendedLabel IndustryLabel;
        protected ExtendedLabel IsDigitalSolutionLabel;
        protected ExtendedLabel TitleLinkLabel;


        public CaseStudyCellButton()
        {
            ClearAllViews();
            InitializeLabels();
        }

        protected override bool IsDrawable => true;

        protected override Size OnGoodLayout(
            double width,
            double height,
            bool shouldLayout,
            MeasureConstraint measureConstraint)
        {
            // The usable width is the full width minus 2 * margin, or minus 5 * space on small
            // screens; e.g. width 1000 and margin 20 give 960, and width 400 and space 8 give 360.
            var isSmallScreen = AppConstants.IsSmallScreen;
            var margin = AppConstants.ContentMargin;
            var space = AppConstants.StandardSpace;

            // Setting maximum allowed width of the Control size.
            _listWidth = width - (isSmallScreen
                                     ? 5 * space
                                     : 2 * margin);

            // Either helper overwrites all four size fields and returns the tallest label height.
            // It must run before the Layout calls below, because they read those fields.
            var heightOfRow = isSmallScreen
                                  ? SetLabelsWidthForSmallScreenAndGetHeightOfRow()
                                  : SetLabelsWidthByPercentAndGetHeightOfRow();

            var left = 0d;
            // Sizes and the returned height are worked out on every pass, so a measure-only pass
            // still reports the right height. Each label is centred vertically in the row below a
            // top gap of one space; e.g. with row height 40, label height 20 and space 8 the
            // label's top is at 8 + 10 = 18.
            if (shouldLayout)
            {
                //Layout all labels only when we have to.
                TitleLinkLabel.Layout(GetBounds(
                    left,
                    space + (heightOfRow - _titleLinkLabelSize.Height) / 2,
                    _titleLinkLabelSize.Width,
                    _titleLinkLabelSize.Height));
            }

            // The gap after the title is 2 * space, and the gaps after industry and digital
            // solution are one space each. With space 8 and column widths 576/192/96/96, the
            // labels start at x = 0, 592, 792 and 896, so the row ends at 992, within a width of
            // 1000.
            left += _titleLinkLabelSize.Width + space * 2;

            if (shouldLayout)
            {
                IndustryLabel.Layout(GetBounds(
                    left,
                    space + (heightOfRow - _industryLabelSize.Height) / 2,
                    _industryLabelSize.Width,
                    _industryLabelSize.Height));
            }

            left += _industryLabelSize.Width + space;

            if (shouldLayout)
            {
                IsDigitalSolutionLabel.Layout(GetBounds(
                    left,
                    space + (heightOfRow - _isDigitalSolutionLabelSize.Height) / 2,
                    _isDigitalSolutionLabelSize.Width,
                    _isDigitalSolutionLabelSize.Height));
            }

            left += _isDigitalSolutionLabelSize.Width + space;

            // The returned height is the row height plus 2.5 * space: one space above the labels,
            // matching the offset used in every Layout call, and 1.5 spaces below. The width
            // passed in is returned unchanged.
            if (shouldLayout)
            {
                CountryLabel.Layout(GetBounds(
                    left,
                    space + (heightOfRow - _countryLabelSize.Height) / 2,
                    _countryLabelSize.Width,
                    _countryLabelSize.Height));
            }

            //The greatest height is taken as the height for the tile.
            return new Size(width, heightOfRow + 2.5 * space);
        }

        protected override void OnBindingContextChanged()
        {
            // Any other binding context leaves the label texts as they are, which is how
            // CaseStudyListHeader keeps its localized column titles.
            var viewItem = BindingContext as CaseStudyViewItem;
            if (viewItem == null)
            {
                return;
            }

            TitleLinkLabel.Text = viewItem.Item.Title;
            IndustryLabel.Text = viewItem.Item.Industry;
            IsDigitalSolutionLabel.Text = viewItem.Item.IsDigitalSolution;
            CountryLabel.Text = viewItem.Item.Country;

            // Clearing first means that after each context change the title carries only one tap
            // recognizer, bound to the current item's command. Without it, every rebinding would
            // stack another recognizer, and a tap would also run earlier items' commands.
            TitleLinkLabel.GestureRecognizers.Clear();
            TitleLinkLabel.GestureRecognizers.Add(new TapGestureRecognizer {Command = viewItem.ShowCommand});
        }

        private void InitializeLabels()
        {
            // Only the title is underlined. The title and industry labels clip multi-line text,
            // while the digital-solution and country labels below set no Ellipsis mode.
            TitleLinkLabel = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSListViewItem,
                TextColor = Colors.BaseTextColor(),
                TextDecorations = TextDecorations.Underline,
                Ellipsis = EllipsisMode.MultiLineClip,
                VerticalTextAlignment = TextAlignment.Center
            };

            IndustryLabel = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSListViewItem,
                TextColor = Colors.BaseTextColor(),
                Ellipsis = EllipsisMode.MultiLineClip,
                VerticalTextAlignment = TextAlignment.Center
            };

            IsDigitalSolutionLabel = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSListViewItem,
                TextColor = Colors.BaseTextColor(),
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center
            };

            CountryLabel = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSListViewItem,
                TextColor = Colors.BaseTextColor(),
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center
            };

            // The four labels become children of the cell, and OnGoodLayout positions each of
            // them.
            Children.Add(TitleLinkLabel);
            Children.Add(IndustryLabel);
            Children.Add(IsDigitalSolutionLabel);
            Children.Add(CountryLabel);
        }

        private double SetLabelsWidthByPercentAndGetHeightOfRow()
        {
            // Each label is measured with its column width as the limit and unlimited height, so
            // the returned Request height reflects the text wrapped to that width.
            _titleLinkLabelSize = TitleLinkLabel.Measure(
                _listWidth * TitleLinkLabelWidthPercent / 100, double.PositiveInfinity,
                MeasureFlags.None)
                                                .Request;
            _industryLabelSize = IndustryLabel.Measure(
                _listWidth * IndustryLabelWidthPercent / 100, double.PositiveInfinity,
                MeasureFlags.None)
                                              .Request;
            _isDigitalSolutionLabelSize = IsDigitalSolutionLabel.Measure(
                _listWidth * IsDigitalSolutionLabelWidthPercent / 100, double.PositiveInfinity,
                MeasureFlags.None)
                                                                .Request;
            _countryLabelSize = CountryLabel.Measure(
                _listWidth * CountryLabelWidthPercent / 100, double.PositiveInfinity,
                MeasureFlags.None)
                                            .Request;

            // The row height is the tallest of the four measured heights, so the tallest label
            // fits and the others are centred around it.
            var heightOfRow = new[]
            {
                _titleLinkLabelSize.Height,
                _industryLabelSize.Height,
                _isDigitalSolutionLabelSize.Height,
                _countryLabelSize.Height
            }.Max();

            // Set the height and width for each label.
            _titleLinkLabelSize.Width = _listWidth * TitleLinkLabelWidthPercent / 100;
            // The widths are overwritten with the full column share rather than the measured text
            // width. That way every row, and the header that reuses this layout, puts each column
            // at the same x position.
            _industryLabelSize.Width = _listWidth * IndustryLabelWidthPercent / 100;
            _isDigitalSolutionLabelSize.Width = _listWidth * IsDigitalSolutionLabelWidthPercent / 100;
            _countryLabelSize.Width = _listWidth * CountryLabelWidthPercent / 100;

            return heightOfRow;
        }

        private double SetLabelsWidthForSmallScreenAndGetHeightOfRow()
        {
            // Set the height and width for each label.
            _industryLabelSize = IndustryLabel.Measure(
                                                  IndustryLabelWidthSmallScreen,
                                                  double.PositiveInfinity,
                                                  MeasureFlags.None)
                                              .Request;
            // As on wide screens, the fixed column width replaces the measured width so columns
            // line up across rows.
            _industryLabelSize.Width = IndustryLabelWidthSmallScreen;
            _isDigitalSolutionLabelSize = IsDigitalSolutionLabel.Measure(
                                                                    IsDigitalSolutionLabelWidthSmallScreen,
                                                                    double.PositiveInfinity,
                                                                    MeasureFlags.None)
                                                                .Request;
            _isDigitalSolutionLabelSize.Width = IsDigitalSolutionLabelWidthSmallScreen;
            _countryLabelSize = CountryLabel.Measure(
                                                CountryLabelWidthSmallScreen,
                                                double.PositiveInfinity,
                                                MeasureFlags.None)
                                            .Request;
            _countryLabelSize.Width = CountryLabelWidthSmallScreen;

            // Layout width of TitleLinkLabel depends on those labels
            _titleLinkLabelSize = TitleLinkLabel.Measure(
                                                    _listWidth - _industryLabelSize.Width -
                                                    _isDigitalSolutionLabelSize.Width -
                                                    _countryLabelSize.Width,
                                                    double.PositiveInfinity,
                                                    MeasureFlags.None)
                                                .Request;
            // The title gets the remaining width; e.g. a usable width of 360 minus 80, 70 and 70
            // leaves 140.
            _titleLinkLabelSize.Width = _listWidth - _industryLabelSize.Width - _isDigitalSolutionLabelSize.Width -
                                        _countryLabelSize.Width;

            return new[]
            {
                _titleLinkLabelSize.Height,
                _industryLabelSize.Height,
                _isDigitalSolutionLabelSize.Height,
                _countryLabelSize.Height
            }.Max();
        }

        public override void Draw(object sender, SKPaintSurfaceEventArgs e)
        {
            // The surface is cleared to transparent, so only the divider is painted and the
            // background colour stays visible.
            e.Surface.Canvas.Clear(SKColors.Empty);

            // The line is drawn one pixel above Rect.Bottom, which lies just past the last pixel
            // row, so it lands on the bottom-most visible row of the cell.
            e.Surface.Canvas.DrawLine(
                new SKPoint(e.Info.Rect.Left, e.Info.Rect.Bottom - 1),
                new SKPoint(e.Info.Rect.Right, e.Info.Rect.Bottom - 1),
                Colors.BorderColor().ToSKColor().ToPaint());
        }
    }
}

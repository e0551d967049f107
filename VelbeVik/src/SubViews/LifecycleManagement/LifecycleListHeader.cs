/*
 * Draws the column header band above the lifecycle result list: a result-count title, up to six
 * centred column labels and a bottom border line. The bound view model supplies the time periods,
 * which become half-year labels, and its busy event updates the title count. The current tab and
 * the screen class decide what the labels show: nothing on tab 0, half-year labels on large
 * screens, and four status names otherwise. Each layout pass rechecks the screen class and
 * relabels when it flips, and SwitchTab relabels whenever the tab changes.
 */
namespace VelbeVik.SubViews.LifecycleManagement
{
    using VelbeVik.Controls.BasicControls;
    using VelbeVik.Controls.ControlsBase;
    using VelbeVik.Controls.TabbedList;
    using VelbeVik.Services.Language;
    using VelbeVik.Utilities;
    using VelbeVik.Utilities.Layout;
    using SkiaSharp;
    using SkiaSharp.Views.Forms;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Xamarin.Forms;

    public class LifecycleListHeader : TileButtonBase2, ITabbedButton
    {
        /// <summary>
        /// Six labels created once; label i shows time period i on large screens or status i on
        /// small ones.
        /// </summary>
        private readonly IList<ExtendedLabel> _tableHeaders;
        /// <summary>
        /// Status names in the same order as the small-screen columns; there are only four, so
        /// labels 4 and 5 have no status.
        /// </summary>
        private readonly IList<string> _statusTranslations;
        private readonly IList<string> _dates;
        /// <summary>
        /// 0 hides every header label; any other value shows them.
        /// </summary>
        private int _currentTab;
        /// <summary>
        /// Cached result of IsLargeScreen, refreshed only from layout passes with a positive width.
        /// </summary>
        private bool _isLargeScreen;

        private const double _desktopBigScreenWidthThreshold = 1000;

        private const int _smallScreenColumns = 4;

        /// <summary>
        /// Width of the empty leading column before the first header label: two button sizes.
        /// </summary>
        private readonly double _defaultColumnWidth;

        public LifecycleListHeader()
        {
            TitleLabel.FontStyle = FontStyleProvider.FSStandardSingleLine;
            // Preset with a zero count but kept hidden until the view model first reports a busy
            // change.
            TitleLabel.Text = "LifecycleManagement_ResultCount".LocalizePlural(0);
            TitleLabel.IsVisible = false;

            _tableHeaders = new List<ExtendedLabel>();
            // All six labels become children up front; UpdateLabels and layout only toggle, fill
            // and position them.
            for (int i = 0; i < 6; i++)
            {
                var label = CreateLabel();
                _tableHeaders.Add(label);
                Children.Add(label);
            }

            _statusTranslations = new List<string>
            {
                "LifecycleManagement_StatusActive".Localize(),
                "LifecycleManagement_StatusClassic".Localize(),
                "LifecycleManagement_StatusLimited".Localize(),
                "LifecycleManagement_StatusObsolete".Localize()
            };

            _dates = new List<string>();

            _defaultColumnWidth = AppConstants.ButtonSize * 2;
        }

        protected override bool IsDrawable => true;

        private static bool IsLargeScreen(double width)
        {
            // A tablet counts as large in landscape whatever the width; a desktop needs at least
            // 1000 units, so 999 is small; any other idiom never qualifies.
            return (Device.Idiom == TargetIdiom.Tablet && !AppConstants.IsPortrait) || (Device.Idiom == TargetIdiom.Desktop && width >= _desktopBigScreenWidthThreshold);
        }

        private static ExtendedLabel CreateLabel()
        {
            return new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSStandardSingleLine,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
            };
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (BindingContext is not LifecycleManagementViewModel viewModel)
            {
                return;
            }

            // The busy event can be raised off the UI thread, so the update is posted to the main
            // thread; the title becomes visible on the first change, whether busy starts or ends,
            // and shows the pluralised current count.
            viewModel.IsBusyChanged += (_, _) => Device.BeginInvokeOnMainThread(() =>
            {
                TitleLabel.IsVisible = true;
                TitleLabel.Text = "LifecycleManagement_ResultCount".LocalizePlural(viewModel.ResultsCount);
            });

            var timePeriods = viewModel.TimePeriods.ToList();

            // Rebuilt from scratch so a newly bound view model does not append to the previous
            // dates.
            _dates.Clear();
            foreach (var date in timePeriods)
            {
                _dates.Add(ConvertDate(date));
            }

            UpdateLabels();
        }

        private void UpdateLabels()
        {
            if (_currentTab == 0)
            {
                foreach (var header in _tableHeaders)
                {
                    header.IsVisible = false;
                }
            }
            else
            {
                for (int i = 0; i < _tableHeaders.Count; i++)
                {
                    if (_isLargeScreen)
                    {
                        _tableHeaders[i].IsVisible = true;
                        // The dates are indexed directly for all six labels, so this branch
                        // expects at least as many time periods as labels.
                        _tableHeaders[i].Text = _dates[i];
                    }
                    else
                    {
                        // ElementAtOrDefault yields null past the fourth status, so labels 4 and 5
                        // are hidden instead of throwing.
                        var status = _statusTranslations.ElementAtOrDefault(i);
                        if (status != null)
                        {
                            _tableHeaders[i].IsVisible = true;
                            _tableHeaders[i].Text = status;
                        }
                        else
                        {
                            _tableHeaders[i].IsVisible = false;
                        }
                    }
                }
            }
        }

        private static string ConvertDate(DateTime date)
        {
            // Months 7 to 12 map to the second-half label and months 1 to 6 to the first-half one,
            // followed by a space and the year; month 6 gives the first-half label.
            return (date.Month > 6 ? "Date_Year_Second_Half".Localize() : "Date_Year_First_Half".Localize()) + " " + date.Year.ToString();
        }

        private static int ComputeTableCellWidth(double availableWidth)
        {
            // The cast applies to the difference, then integer division by 4 truncates: 700
            // available with a 20 margin gives 680 / 4 = 170, and 683 also gives 170.
            return (int)(availableWidth - ComputeHorizontalButtonMargin()) / _smallScreenColumns;
        }

        private static int ComputeHorizontalButtonMargin()
        {
            // Small screens use the standard space as side margin, others the content margin,
            // truncated to an int.
            return (int)(AppConstants.IsSmallScreen ? AppConstants.StandardSpace : AppConstants.ContentMargin);
        }

        private int ComputeChartSegmentWidth(double buttonWidth)
        {
            // Splits the width evenly among the time periods after removing one more margin: 1000
            // wide, a 20 margin and 5 periods give 196.
            return (int)((buttonWidth - ComputeHorizontalButtonMargin()) / _dates.Count);
        }

        public override void Draw(object sender, SKPaintSurfaceEventArgs e)
        {
            // Cleared first so a hidden header leaves nothing drawn.
            e.Surface.Canvas.Clear();

            if (IsVisible)
            {
                var skPaint = SkiaSharpHelper.ToPaint(Colors.BorderColor().ToSKColor());
                // With a stroke width of 1 the line's y equals the surface height, placing it on
                // the bottom edge.
                var height = e.Info.Height - 1 + skPaint.StrokeWidth;
                // The line is inset from both sides by the horizontal margin after ScaleDimension.
                var margin = EmptyTileButton.ScaleDimension(ComputeHorizontalButtonMargin());
                e.Surface.Canvas.DrawLine(new SKPoint(margin, height), new SKPoint(e.Info.Width - margin, height), skPaint);
            }
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            var isLargeScreen = IsLargeScreen(width);
            // Zero-width passes are ignored so an early measure cannot flip the mode; when it
            // flips, labels switch between dates and statuses before widths are computed.
            if (width > 0 && _isLargeScreen != isLargeScreen)
            {
                _isLargeScreen = isLargeScreen;
                UpdateLabels();
            }

            var margin = ComputeHorizontalButtonMargin();
            // Labels begin after the empty leading column and the margin; ButtonSize 40 and margin
            // 20 put the first label at x = 100.
            var start = (int)(_defaultColumnWidth + margin);
            
            var availableWidth = width - start;

            var columnWidth = _isLargeScreen ? ComputeChartSegmentWidth(availableWidth) : ComputeTableCellWidth(availableWidth);

            // The header row's height is the tallest label at the column width, measured over all
            // six labels even when hidden, so tab 0 keeps the same height.
            var headerOffset = _tableHeaders.Max(header => header.MeasureText(columnWidth, height).Height);

            var titleLabelSize = TitleLabel.MeasureText(availableWidth, double.PositiveInfinity);
            // Total height is the title, the tallest label and three standard spaces.
            var totalHeight = titleLabelSize.Height + headerOffset + (AppConstants.StandardSpace * 3);

            if (shouldLayout)
            {
                TitleLabel.Layout(GetBounds(margin + AppConstants.StandardSpace, 0, titleLabelSize.Width, titleLabelSize.Height));

                IList<ExtendedLabel> labelsToLayout;
                if (_currentTab == 0)
                {
                    labelsToLayout = new List<ExtendedLabel>();
                }
                else
                {
                    // Small screens lay out only the four status labels; large screens lay out all
                    // six.
                    labelsToLayout = !_isLargeScreen ? _tableHeaders.Take(_smallScreenColumns).ToList() : _tableHeaders;
                }

                foreach (var header in labelsToLayout)
                {
                    // Every label sits directly below the title, and each one moves start right by
                    // one column width.
                    var fromTop = titleLabelSize.Height;
                    var size = header.MeasureText(columnWidth, height - fromTop);

                    header.Layout(GetBounds(start, fromTop, columnWidth, size.Height));

                    start += columnWidth;
                }
            }

            return new Size(width, totalHeight);
        }

        public void SwitchTab(int number)
        {
            if (_currentTab != number)
            {
                _currentTab = number;
                UpdateLabels();
                MakeDirty();
                ForceLayout();
                Invalidate();
            }
        }
    }
}

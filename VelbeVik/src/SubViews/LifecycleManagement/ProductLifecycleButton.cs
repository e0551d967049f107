/*
 * Renders a product lifecycle tile with two tabs: a general-information grid of header/value label
 * pairs, and a lifecycle view. The lifecycle view is a coloured chart of status runs on large
 * screens and a four-column table of status start dates otherwise. OnBindingContextChanged fills
 * every label from a LifecycleItem and caches its ranges in _activeStates. OnGoodLayout dispatches
 * on _currentTab to one of two layout routines, which toggle label visibility and record separator
 * positions. Draw then paints the bottom border, those recorded separators, or the chart.
 * SwitchTab changes the tab and, except on iOS, forces a re-layout and redraw.
 */
using Xamarin.Forms;
using SkiaSharp.Views.Forms;
using SkiaSharp;
using System.Collections.Generic;
using System.Linq;
using DRAVEVIO.DRASALIN.Common.Helper;
using VelbeVik.Utilities;
using System;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Utilities.Layout;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.Other;
using VelbeVik.Controls.TabbedList;
using VelbeVik.Services;
using VelbeVik.Services.Language;
using VelbeVik.Services.Lifecycle;

namespace VelbeVik.SubViews.LifecycleManagement
{
    public class ProductLifecycleButton : TileButtonBase2, ITabbedButton
    {
        /// <summary>
        /// The bound item's ranges in source order, one chart segment per entry; null until a
        /// LifecycleItem is bound.
        /// </summary>
        private List<LifecycleState> _activeStates;
        private const double _statusIconSize = 24;
        /// <summary>
        /// Width of the left column reserved for TitleLabel; both tabs place their content to the
        /// right of it.
        /// </summary>
        private readonly double _titleColumnWidth = AppConstants.ButtonSize * 2;
        /// <summary>
        /// Minimum width, in layout units, at which a desktop counts as a large screen for the
        /// chart layout.
        /// </summary>
        private const int _desktopBigScreenThreshold = 1000;
        private const int _numberOfSegments = 6;
        /// <summary>
        /// Header/value pairs in CreateRow call order; FillGeneralInfoLabels writes values by
        /// index, so the two orders must match.
        /// </summary>
        readonly IList<Tuple<ExtendedLabel, ExtendedLabel>> _labels;
        /// <summary>
        /// Status captions placed above the chart on large screens.
        /// </summary>
        readonly IDictionary<LifecycleStatus, ExtendedLabel> _lifecycleStatusLabels;
        /// <summary>
        /// Per-status start-date cells shown in the table layout on smaller screens.
        /// </summary>
        readonly IDictionary<LifecycleStatus, ExtendedLabel> _dateLabels;

        /// <summary>
        /// 0 selects the general-information tab; any other value selects the lifecycle tab.
        /// </summary>
        private int _currentTab = 0;
        /// <summary>
        /// Positions in unscaled layout units, written during layout and scaled by Draw.
        /// </summary>
        private IEnumerable<int> _verticalSeparators, _horizontalSeparators;
               
        public ProductLifecycleButton()
        {
            TitleLabel.FontStyle = FontStyleProvider.FSStandard;

            _labels = new List<Tuple<ExtendedLabel, ExtendedLabel>>();
            // Row order here is the index order FillGeneralInfoLabels relies on; inserting or
            // reordering a row needs the same change there.
            CreateRow("LifecycleManagement_ProductLine".Localize());
            CreateRow("LifecycleManagement_Standard".Localize());
            CreateRow("LifecycleManagement_TripUnitOrDetails".Localize());
            CreateRow("LifecycleManagement_EndOfProduction".Localize());
            CreateRow("LifecycleManagement_LastBuy".Localize());
            CreateRow("LifecycleManagement_NewProduct".Localize());
            CreateRow("LifecycleManagement_ServiceSolutions".Localize());
            CreateRow("LifecycleManagement_Comments".Localize());
            CreateRow("LifecycleManagement_LifecycleHistory".Localize());

            // Binding and the table layout index this dictionary and _dateLabels by every value of
            // LifecycleStatus, so each enum member needs an entry or a KeyNotFoundException is
            // thrown.
            _lifecycleStatusLabels = new Dictionary<LifecycleStatus, ExtendedLabel>
            {
                {LifecycleStatus.Active, CreateLabel(true, "LifecycleManagement_StatusActive".Localize())},
                {LifecycleStatus.Classic, CreateLabel(true, "LifecycleManagement_StatusClassic".Localize())},
                {LifecycleStatus.Limited, CreateLabel(true, "LifecycleManagement_StatusLimited".Localize())},
                {LifecycleStatus.Obsolete, CreateLabel(true, "LifecycleManagement_StatusObsolete".Localize())},
            };
            
            // All labels stay in Children permanently; the layout routines switch tabs by toggling
            // IsVisible rather than adding or removing children.
            foreach (var label in _lifecycleStatusLabels.Values)
            {
                Children.Add(label);
            }

            _dateLabels = new Dictionary<LifecycleStatus, ExtendedLabel>
            {
                {LifecycleStatus.Active, CreateCenteredLabel()},
                {LifecycleStatus.Classic, CreateCenteredLabel()},
                {LifecycleStatus.Limited, CreateCenteredLabel()},
                {LifecycleStatus.Obsolete, CreateCenteredLabel()}
            };

            foreach (var label in _dateLabels.Values)
            {
                Children.Add(label);
            }

            // Empty lists let Draw run before the first layout without drawing separators.
            _horizontalSeparators = new List<int>();
            _verticalSeparators = new List<int>();
        }

        protected override bool IsDrawable
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Builds a bold header label and a plain value label for one row, then registers both as
        /// children.
        /// </summary>
        private void CreateRow(string rowName)
        {
            var headerLabel = CreateLabel(true, rowName);
            var valueLabel = CreateLabel(false);

            _labels.Add(new Tuple<ExtendedLabel, ExtendedLabel>(headerLabel, valueLabel));

            Children.Add(headerLabel);
            Children.Add(valueLabel);

        }

        /// <summary>
        /// Date cells wrap by word and clip overflow so a long localized date stays inside its
        /// table column.
        /// </summary>
        private static ExtendedLabel CreateCenteredLabel(string text = null)
        {
            return new ExtendedLabel
            {
                Text = text,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                FontStyle = FontStyleProvider.FSStandardSingleLine,
                Ellipsis = EllipsisMode.MultiLineClip,
                LineBreakMode = LineBreakMode.WordWrap
            };
        }

        private static ExtendedLabel CreateLabel(bool bold, string text = null)
        {
            return new ExtendedLabel
            {
                FontStyle = bold ? FontStyleProvider.FSStandardBold : FontStyleProvider.FSStandard,
                Text = text
            };
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Any other binding context leaves the previously shown content untouched.
            if (!(this.BindingContext is LifecycleItem item))
            {
                return;
            }

            this.FillGeneralInfoLabels(item);
            _activeStates = item.Ranges.ToList();

            // Keeps the earliest start date per status. For example, Active ranges starting
            // 2015-03 and 2016-09 reduce to Active at 2015-03, later shown as the first half of
            // 2015.
            var lifecycleGroupByStatus = _activeStates
            .GroupBy(state => state.Status, state => state.StartDate)
            .Select(group => new { Status = group.Key, StartDate = group.Min() })
            .OrderBy(state => state.Status)
            .Select(state => state).ToList();

            // Statuses with no range get an empty text, which clears dates left over from a
            // previously bound item.
            foreach (var status in Enum.GetValues(typeof(LifecycleStatus)).Cast<LifecycleStatus>())
            {
                var item2 = lifecycleGroupByStatus.FirstOrDefault(state => state.Status == status);
                _dateLabels[status].Text = item2 != null ? CreateDateText(item2.StartDate) : String.Empty;
            }
            
            // The label texts changed, so the control is marked for re-layout and redrawn.
            this.MakeDirty();
            Invalidate();
        }

        /// <summary>
        /// For example, 2019-08-01 has month 8, so it is in half 2 and yields the localized
        /// second-half text followed by " 2019".
        /// </summary>
        private static string CreateDateText(DateTime date)
        {
            var yearHalf = GetYearHalf(date);
            string localizationCode;
            if (yearHalf == 2)
            {
                localizationCode = "Date_Year_Second_Half";
            }
            else
            {
                localizationCode = "Date_Year_First_Half";
            }

            return string.Concat(localizationCode.Localize(), " ", date.Year.ToString());
        }

        /// <summary>
        /// Months 1 to 6 map to 1 and months 7 to 12 map to 2.
        /// </summary>
        private static int GetYearHalf(DateTime date)
        {
            return date.Month <= 6 ? 1 : 2;
        }

        /// <summary>
        /// Picks the per-status plural resource and passes the year and year half to it; a status
        /// outside the four handled ones throws.
        /// </summary>
        private static string CreateLifecycleText(LifecycleStatus status, DateTime startDate)
        {
            string localizationCode;
            switch (status)
            {
                case LifecycleStatus.Active:
                    localizationCode = "LifecycleManagement_ActiveYear";
                    break;
                case LifecycleStatus.Classic:
                    localizationCode = "LifecycleManagement_ClassicYear";
                    break;
                case LifecycleStatus.Limited:
                    localizationCode = "LifecycleManagement_LimitedYear";
                    break;
                case LifecycleStatus.Obsolete:
                    localizationCode = "LifecycleManagement_ObsoleteYear";
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(status), status, null);
            }

            int yearHalf = GetYearHalf(startDate);
            return localizationCode.LocalizePlural(new[] { startDate.Year, yearHalf });
        }
        
        public override void Draw(object sender, SKPaintSurfaceEventArgs e)
        {
            var canvas = e.Surface.Canvas;
            SKRectI bounds = e.Info.Rect;

            // The whole surface is cleared first, because each call repaints everything from
            // scratch.
            canvas.Clear();

            var paint = Colors.BorderColor().ToSKColor().ToPaint();
            double margin = ComputeHorizontalButtonMargin();
            float scaledMargin = ScaleDimension(margin);
            // Bottom border, inset by the horizontal margin on both ends.
            canvas.DrawLine(
                new SKPoint(scaledMargin, bounds.Height - 1 + paint.StrokeWidth),
                new SKPoint(bounds.Width - scaledMargin, bounds.Height - 1 + paint.StrokeWidth),
                paint);

        
            // On the general tab, only the first horizontal separator spans from the margin. Later
            // ones start past the title column plus two standard spaces, so they divide only the
            // value rows.
            if (_currentTab == 0)
            {
                bool first = true;
                float shortSeparatorStart= ScaleDimension(margin + this._titleColumnWidth + AppConstants.StandardSpace * 2);
                foreach (var horizontalSeparator in _horizontalSeparators)
                {
                    float separatorStart = first ? scaledMargin : shortSeparatorStart;
                    float separatorTop= ScaleDimension(horizontalSeparator) + paint.StrokeWidth;
                    canvas.DrawLine(
                        new SKPoint(separatorStart, separatorTop),
                        new SKPoint(bounds.Width - scaledMargin, separatorTop),
                        paint);
                    first = false;
                }
                foreach (var verticalSeparator in _verticalSeparators)
                {
                    // Half the stroke width is added to shift the line off the recorded edge.
                    float separatorLeft = ScaleDimension(verticalSeparator) + paint.StrokeWidth / 2;
                    canvas.DrawLine(
                        new SKPoint(separatorLeft, scaledMargin),
                        new SKPoint(separatorLeft, bounds.Height),
                        paint);
                }                
            }
            else
            {
                // Outside large-screen mode, the lifecycle tab is the date table, so only its
                // column boundaries recorded by LayoutLifecycleInformationTab are drawn.
                if (!IsLargeScreen(Width))
                {
                    foreach (var verticalSeparator in _verticalSeparators)
                    {
                        float separatorLeft = ScaleDimension(verticalSeparator);
                        canvas.DrawLine(
                            new SKPoint(separatorLeft, 0),
                            new SKPoint(separatorLeft, bounds.Height),
                            paint);
                    }
                    return;
                }
                
                // With no ranges there is nothing to chart, and only the bottom border remains.
                if (_activeStates.Count == 0)
                {
                    return;
                }

                // Lifecycle tab graphics
                double leftStart = margin + this._titleColumnWidth;
                // The chart bar is as tall as a status icon and vertically centred in the surface.
                float width = ScaleDimension(_statusIconSize);
                // Segment width is computed in layout units, truncated to an int, then scaled. For
                // example, 800 available with a margin of 20 gives 780 / 6 = 130.
                float segmentWidth = ScaleDimension(ComputeLifecycleChartSegmentWidth(Width - leftStart));

                LifecycleStatus status = _activeStates.First().Status;
                // The first run starts as a zero-width rectangle at the end of the title column.
                var chartRect = new SKRect(ScaleDimension(leftStart), (bounds.Height - width) / 2, ScaleDimension(leftStart), (bounds.Height + width) / 2); ;
                // Run-length drawing: a range with the current status widens the rectangle by one
                // segment, and a status change paints the finished run and starts a new one
                // segment wide. For example, Active, Active, Limited gives an Active bar two
                // segments wide, then a Limited bar one segment wide.
                foreach (var state in _activeStates)
                {
                    if (state.Status == status)
                    {
                        chartRect.Size = new SKSize(chartRect.Width + segmentWidth, chartRect.Height);
                    }
                    else
                    {
                        var fillcolor = GetFillColor(status);
                        canvas.DrawRect(chartRect, fillcolor.ToPaint());

                        chartRect = new SKRect(chartRect.Left + chartRect.Width, chartRect.Top, chartRect.Left + chartRect.Width + segmentWidth, chartRect.Bottom);
                        status = state.Status;
                    }
                }
                // The loop paints only on a status change, so the final run is painted here.
                var lastColor = GetFillColor(status);
                canvas.DrawRect(chartRect, lastColor.ToPaint());
            }
        }

        /// <summary>
        /// Title lines are each cut to 50 characters. A null date leaves its value label with null
        /// text; otherwise the date is shown as year or as year and month.
        /// </summary>
        private void FillGeneralInfoLabels(LifecycleItem context)
        {
            TitleLabel.Text = StringTruncation.TruncateLongString(context.Family, 50) + "\nType: " + StringTruncation.TruncateLongString(context.MainType, 50);
            int i = 0;
            _labels[i++].Item2.Text = context.ProductRange;
            _labels[i++].Item2.Text = context.Standard;
            _labels[i++].Item2.Text = context.UnitOrDetails;
            _labels[i++].Item2.Text = context.EndOfProduction?.SafeToString("yyyy");
            _labels[i++].Item2.Text = context.LasyBuy?.SafeToString("yyyy MM");
            _labels[i++].Item2.Text = context.NewProduct;
            _labels[i++].Item2.Text = context.ServiceSolutions;
            _labels[i++].Item2.Text = context.Comments;
            _labels[i].Item2.Text = GetLifecycleHistory(context);
                                                                                                                                                  
        }

        /// <summary>
        /// Collapses consecutive ranges with equal status into one line per run, using each run's
        /// last start date. For example, Active 2010-02, Active 2012-05, Limited 2018-09 gives " -
        /// 2012 H1 Active\n2018 H2 - 2018 H2 Limited".
        /// </summary>
        private string GetLifecycleHistory(LifecycleItem context)
        {
            DateTime? lastDate = null;
            LifecycleStatus? lastStatus = null;
            string prefix = " - ";
            for (int i = 0; i < context.HistoricalRanges.Count(); i++)
            {

                LifecycleState state = context.HistoricalRanges.ElementAt(i);
                if (lastStatus != null && lastStatus != state.Status)
                {
                    prefix += $"{lastDate.Value.Year} H{GetYearHalf(lastDate.Value)} {lastStatus}\n";
                    prefix += $"{state.StartDate.Year} H{GetYearHalf(state.StartDate)} - ";
                }
                lastStatus = state.Status;
                lastDate = state.StartDate;
            }
            // Closes the final run, which the loop only opens.
            if (lastDate != null)
            {
                prefix += $"{lastDate.Value.Year} H{GetYearHalf(lastDate.Value)} {lastStatus}";

            }

            // An unchanged prefix means there was no history, so an empty string is returned
            // instead of a bare dash.
            if (prefix != " - ")
                return prefix;

            return string.Empty;
        }

        /// <summary>
        /// Any status other than the three named ones falls through to the obsolete colour.
        /// </summary>
        private static SKColor GetFillColor(LifecycleStatus status)
        {
            switch (status)
            {
                case LifecycleStatus.Active:
                    return Colors.ActiveStatusColor;
                case LifecycleStatus.Classic:
                return Colors.ClassicStatusColor;
                case LifecycleStatus.Limited:
                    return Colors.LimitedStatusColor;
                default:
                    return Colors.ObsoleteStatusColor;
            }
        }
        
        /// <summary>
        /// Small screens use the narrower standard space as the side margin.
        /// </summary>
        private static double ComputeHorizontalButtonMargin()
        {
            return AppConstants.IsSmallScreen ? AppConstants.StandardSpace : AppConstants.ContentMargin;
        }

        /// <summary>
        /// The requested width is returned unchanged. The height comes from the active tab's
        /// routine, which only measures when shouldLayout is false.
        /// </summary>
        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            double margin = ComputeHorizontalButtonMargin();

            var availableHeight = this._currentTab == 0
                ? this.LayoutGeneralInformationTab(width, shouldLayout, margin)
                : this.LayoutLifecycleInformationTab(width, height, shouldLayout, margin);

            return new Size(width, availableHeight);
        }

        private double LayoutGeneralInformationTab(double width, bool shouldLayout, double margin)
        {
            double y = AppConstants.ContentMargin;
            double availableWidth = width - margin * 2;

            // Lifecycle-tab labels are hidden first, because every label remains a child in both
            // tabs.
            this.HideLifecycleInformationLabels();
            this.ShowGeneralInformationLabels();

            double titleWidth = _titleColumnWidth - AppConstants.StandardSpace;
            var titleSize = TitleLabel.MeasureText(titleWidth, double.PositiveInfinity);

            // The value grid starts after the title column plus three standard spaces.
            double availableLeft = margin + _titleColumnWidth+ 3 * AppConstants.StandardSpace;

            if (shouldLayout)
            {
                TitleLabel.Layout(GetBounds(margin + AppConstants.StandardSpace, y + AppConstants.StandardSpace, titleWidth, titleSize.Height));
            }

            // The positioner places the label pairs, starting at availableLeft, and reports the
            // separator positions that Draw later uses.
            var labelsPositioner = new GeneralInformationLabelsPositioner((availableWidth - (TitleLabel.X + TitleLabel.Width)), width, _labels);
            y = labelsPositioner.LayoutLabels(
                availableLeft,
                y,
                true,
                GetBounds);

            // The larger of the returned y and the positioner's ControlHeight becomes the height,
            // less one standard space.
            y = Math.Max(labelsPositioner.ControlHeight, y);
            y -= AppConstants.StandardSpace;
            _horizontalSeparators = labelsPositioner.HorizontalSeparators;
            _verticalSeparators = labelsPositioner.VerticalSeparators;
            return y;
        }

        private void ShowGeneralInformationLabels()
        {
            foreach (var labels in _labels)
            {
                SetLabelsVisibility(labels, true);
            }
        }

        /// <summary>
        /// Hides the general rows, then lays out either the chart captions (large screens) or the
        /// date table, and returns the requested height.
        /// </summary>
        private double LayoutLifecycleInformationTab(double width, double height, bool shouldLayout, double margin)
        {
            bool largeScreenLayout = IsLargeScreen(width);

            foreach (var labels in _labels)
            {
                SetLabelsVisibility(labels, false);
            }

            foreach (var dateLabel in this._dateLabels)
            {
                // Date cells appear only in table mode.
                SetVisibility(dateLabel.Value, !largeScreenLayout);            
            }

            float space = AppConstants.StandardSpace;
            double maxAvailableHeight = height - space;
            var titleSize = this.TitleLabel.MeasureText(_titleColumnWidth - AppConstants.StandardSpace, maxAvailableHeight);
            double sectionHeight = titleSize.Height + 2 * space;

            double y = space;
            double requestHeight = y;
            y += space;
            // Content on this tab starts at the end of the title column, matching leftStart in
            // Draw.
            int x = (int)(this._titleColumnWidth + margin);

            if (largeScreenLayout)
            {
                if (shouldLayout)
                {
                    this.TitleLabel.Layout(GetBounds(margin + AppConstants.StandardSpace, y, titleSize.Width, titleSize.Height));
                }
                
                requestHeight += titleSize.Height;

                foreach (var status in _lifecycleStatusLabels.Keys)
                {
                    // A status caption is shown only if that status occurs among the ranges.
                    SetVisibility(_lifecycleStatusLabels[status], _activeStates?.Any(lifecycleState => 
                        lifecycleState.Status == status) ?? false);
                }

                LifecycleState previousState = null;

                int segmentWidth = ComputeLifecycleChartSegmentWidth(width - x);
                // Captions are centred on segments: x moves to the middle of the first one. For
                // example, x = 400 and a segment width of 130 give a first centre of 465.
                x += segmentWidth / 2;

                if (_activeStates != null)
                {
                    foreach (var lifecycleState in _activeStates)
                    {
                        // Only the first range of each run gets its caption, matching the
                        // rectangles Draw paints per run.
                        if (lifecycleState.Status != previousState?.Status)
                        {
                            var label = _lifecycleStatusLabels[lifecycleState.Status];
                            var labelSize = label.Measure(segmentWidth, _statusIconSize).Request;
                            label.TextColor = GetTextColorForStatus(lifecycleState.Status);
                            if (shouldLayout)
                            {
                                // The caption is vertically centred within the section height.
                                label.Layout(GetBounds(x - labelSize.Width / 2, (sectionHeight - labelSize.Height) / 2, segmentWidth, _statusIconSize));
                            }
                        }
                       
                        x += segmentWidth;
                        previousState = lifecycleState;
                    }
                }                
            }
            else
            {
                // Four equal columns share the remaining width after the margin. For example,
                // width 600, x 220 and margin 20 give 360 / 4 = 90.
                int columnWidth = this.ComputeLifecycleTableCellWidth(width - x);

                // The section grows to the tallest wrapped date cell so no date is clipped.
                sectionHeight = Math.Max(sectionHeight, this._dateLabels.Max(m => m.Value.MeasureText(columnWidth, double.PositiveInfinity).Height));

                titleSize = this.TitleLabel.MeasureText(titleSize.Width, sectionHeight);
                // The title is re-measured against the section height, then centred vertically in
                // it.
                y = this.GetAlignedPosition(sectionHeight, titleSize.Height);
                requestHeight = y;

                if (shouldLayout)
                {
                    this.TitleLabel.Layout(GetBounds(margin + AppConstants.StandardSpace, y, titleSize.Width, titleSize.Height));
                }
                
                requestHeight += titleSize.Height;

                foreach (var label in this._lifecycleStatusLabels.Values)
                {
                    SetVisibility(label, false);
                }

                // Separators sit at the margin, at the end of the title column, and after each
                // date column.
                List<int> verticalSeparatorPositions = new List<int> { (int)margin, x };

                // Columns follow enum declaration order, and each value must have a date label.
                foreach (var status in (LifecycleStatus[])Enum.GetValues(typeof(LifecycleStatus)))
                {
                    ExtendedLabel label = this._dateLabels[status];
                    if (shouldLayout)
                    {
                        label.Layout(GetBounds(x, y, columnWidth, sectionHeight));
                    }

                    x += columnWidth;
                    verticalSeparatorPositions.Add(x);
                }

                this._verticalSeparators = verticalSeparatorPositions;
            }


            // Adds bottom padding below the content.
            requestHeight += space;
            return requestHeight;
        }
        
        /// <summary>
        /// Offset that centres a control in a span, truncated to an int. For example, a span of 50
        /// and a control of 21 give 14.
        /// </summary>
        private int GetAlignedPosition(double totalSpaceForControl, double controlSize)
        {
            return (int)((totalSpaceForControl - controlSize) / 2);
        }

        private void HideLifecycleInformationLabels()
        {
            foreach (var label in this._lifecycleStatusLabels.Values)
            {
                SetVisibility(label, false);
            }
            
            foreach (var label in this._dateLabels.Values)
            {
                SetVisibility(label, false);
            }
        }

        /// <summary>
        /// Tablets qualify in landscape at any width, desktops only from the threshold width, and
        /// other idioms never.
        /// </summary>
        private static bool IsLargeScreen(double width)
        {
            return (Device.Idiom == TargetIdiom.Tablet && !AppConstants.IsPortrait) ||
                   Device.Idiom == TargetIdiom.Desktop && width >= _desktopBigScreenThreshold;
        }

        private int ComputeLifecycleTableCellWidth(double availableWidth)
        {
            return (int)(availableWidth - ComputeHorizontalButtonMargin()) / 4;
        }

        /// <summary>
        /// Always divides by six, so a chart is laid out for six segments regardless of how many
        /// ranges exist.
        /// </summary>
        private static int ComputeLifecycleChartSegmentWidth(double availableWidth)
        {
            return (int)(availableWidth - ComputeHorizontalButtonMargin()) / 6;
        }


        /// <summary>
        /// Active and Classic use the base text colour; every other status uses white text.
        /// </summary>
        private static Color GetTextColorForStatus(LifecycleStatus status)
        {
            if ((status == LifecycleStatus.Active) || (status == LifecycleStatus.Classic))
            {
                return Colors.BaseTextColor();
            }

            return Colors.WhiteTextColor();
        }

        private static void SetLabelsVisibility(Tuple<ExtendedLabel, ExtendedLabel> labelsTuple, bool visibility)
        {
            SetVisibility(labelsTuple.Item1, visibility);
            SetVisibility(labelsTuple.Item2, visibility);
        }

        /// <summary>
        /// IsVisible is written only when it differs from the requested value.
        /// </summary>
        private static void SetVisibility(VisualElement element, bool isVisible)
        {
            if (element.IsVisible != isVisible)
            {
                element.IsVisible = isVisible;
            }
        }

        /// <summary>
        /// Selecting the current tab does nothing. On iOS only the field changes, and this method
        /// requests no re-layout or redraw.
        /// </summary>
        public void SwitchTab(int number)
        {
            if (this._currentTab != number)
            {
                this._currentTab = number;

                if (Device.RuntimePlatform != Device.iOS)
                {
                    this.MakeDirty();
                    this.ForceLayout();
                    this.Invalidate();
                }
            }
        }
    }
}

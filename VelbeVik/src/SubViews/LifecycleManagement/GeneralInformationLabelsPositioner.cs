/*
 * Positions pairs of title and value labels in a grid whose columns fill from top to bottom. The
 * column count lives in static state shared by every instance, so it is kept until a positioner is
 * built with a different total width. LayoutLabels derives the column width from that count and
 * measures the titles once. It measures the values at the width left over, gives every row the
 * same height, and walks the labels column by column, laying them out through the supplied bounds
 * function when asked. On the way it records the left borders of titles and values and the bottom
 * of each row, and exposes them afterwards as VerticalSeparators and HorizontalSeparators for
 * drawing grid lines.
 */
using VelbeVik.Controls.BasicControls;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;

namespace VelbeVik.SubViews.LifecycleManagement
{
    public class GeneralInformationLabelsPositioner
    {
        private static readonly double _spaceBetweenColumns = AppConstants.StandardSpace;
        private static readonly double _spaceBetweenTitleAndValue = 2 * _spaceBetweenColumns;
        /// <summary>
        /// Cached column count, static and so shared by all instances; read it through
        /// NumberOfColumns.
        /// </summary>
        private static int? _numberOfColumns = null;
        public static double? TotalWidth = null;
        
        private static bool shouldRecalculateNumberOfColumns = false;
        private IList<Tuple<ExtendedLabel, ExtendedLabel>> _labels;

        private static double _availableWidth;

        private List<Size> titlesSizes;
        private double _columnSizeWithoutMargins;
        private static int _columnSize;

        /// <summary>
        /// Recomputed only when the cache is empty or a different total width was seen. It floors
        /// the available width over the column size and never returns less than 1, e.g. width 1000
        /// with column size 360 gives 2.
        /// </summary>
        public static int? NumberOfColumns
        {
            get
            {
                if (shouldRecalculateNumberOfColumns || _numberOfColumns == null)
                {
                    _numberOfColumns = (int)Math.Floor(_availableWidth / _columnSize);
                    _numberOfColumns = _numberOfColumns == 0 ? 1 : _numberOfColumns;
                    shouldRecalculateNumberOfColumns = false;
                }
                return _numberOfColumns;
            }
        }

        public double ControlHeight { get; private set; }

        /// <summary>
        /// TotalWidth is compared with its previous static value before being overwritten, and that
        /// comparison is what triggers a column recount; the available width is also static, so the
        /// newest instance's value is used by all.
        /// </summary>
        public GeneralInformationLabelsPositioner(double availableWidth, double totalWidth, IList<Tuple<ExtendedLabel, ExtendedLabel>> labels)
        {
            if (TotalWidth != totalWidth)
                shouldRecalculateNumberOfColumns = true;
            _availableWidth = availableWidth;
            _labels = labels;
            TotalWidth = totalWidth;
        }

        /// <summary>
        /// Returns the y reached after the last label, the bottom of the last column. ControlHeight
        /// ends up holding the bottom reached by the column before the last column switch, or 0
        /// when everything fits in one column.
        /// </summary>
        public double LayoutLabels(double xStartPosition, double yStartPosition, bool shouldLayout, Func<double, double, double, double, Rectangle> getBoundsMethod)
        {
            _columnSize = 360;
            // The cast binds to _availableWidth before the division, so this is integer division:
            // a width of 1000 with 2 columns gives 500.
            _columnSize = (int) _availableWidth / NumberOfColumns.Value;

            // Takes one column gap and the title-to-value gap out of each column, leaving the
            // width shared by its title and value.
            _columnSizeWithoutMargins = _columnSize - _spaceBetweenColumns - _spaceBetweenTitleAndValue;

            // Labels are split into columns by count: 5 labels in 2 columns gives 3 rows, so the
            // first column holds 3 labels and the second holds 2.
            var numberOfRows = (int) Math.Ceiling((double) _labels.Count/NumberOfColumns.Value);
            

            int items = 0;
            ControlHeight = 0;
            var maxHeightsAtRows = new List<KeyValuePair<int, double>>();

            var xCurrentLabelPosition = xStartPosition;
            // GetWidthForTitles fills the titlesSizes cache, which the row height calculation
            // below reads directly, so this call must stay before it.
            var xCurrentValuePosition = xStartPosition + GetWidthForTitles() + _spaceBetweenTitleAndValue;

            // All rows share one height: the taller of the tallest title and the tallest value,
            // plus a standard space above and below. Values are measured at the value width, which
            // depends on _columnSizeWithoutMargins being set above.
            var rowHeight = Math.Max(titlesSizes.Max(m => m.Height), GetHeightForValues()) + AppConstants.StandardSpace * 2;

            var xLabelLeftBorders = new List<int>();
            HorizontalSeparators = new List<int>() {(int)yStartPosition};

            foreach (var elements in _labels)
            {
                // After numberOfRows labels the layout moves to the next column: y restarts at the
                // content margin and x moves past the previous value column plus a column gap.
                if (items == numberOfRows)
                {
                    items = 0;
                    ControlHeight = yStartPosition;
                    yStartPosition = AppConstants.ContentMargin;
                    xCurrentLabelPosition = xCurrentValuePosition + GetWidthForValues() + _spaceBetweenColumns;
                    xCurrentValuePosition = xCurrentLabelPosition + GetWidthForTitles() + _spaceBetweenTitleAndValue;
                }
                items++;

                yStartPosition += AppConstants.StandardSpace;

                // Each label adds the left borders of its title and value, one standard space to
                // their left; Distinct later collapses the repeats, so each column adds two
                // vertical separators.
                xLabelLeftBorders.Add(GetLabelsLeftBorderPosition(xCurrentLabelPosition));
                xLabelLeftBorders.Add(GetLabelsLeftBorderPosition(xCurrentValuePosition));

                if (shouldLayout)
                {
                    elements.Item1.Layout(getBoundsMethod(xCurrentLabelPosition, yStartPosition, GetWidthForTitles(), rowHeight));
                    elements.Item2.Layout(getBoundsMethod(xCurrentValuePosition, yStartPosition, GetWidthForValues(), rowHeight));
                }
                yStartPosition += rowHeight + AppConstants.StandardSpace;
                // Rows are keyed by their 1-based index within their column, so the same row in
                // different columns shares a key.
                maxHeightsAtRows.Add(new KeyValuePair<int, double>(items, yStartPosition));
            }

            VerticalSeparators = xLabelLeftBorders.Distinct().ToList();
            // Row bottoms are grouped by row index and the lowest one across columns is kept,
            // giving one horizontal separator per row below the top one.
            HorizontalSeparators.AddRange(maxHeightsAtRows.GroupBy(m => m.Key).Select(m => (int)m.Max(s => s.Value)));

            return yStartPosition;
        }

        public  List<int> VerticalSeparators { get; private set; }
        public  List<int> HorizontalSeparators { get; private set; }

        private int GetLabelsLeftBorderPosition(double xLabelPosition)
        {
            return (int) (xLabelPosition - AppConstants.StandardSpace);
        }

        private double GetWidthForTitles()
        {
            // Title sizes are measured once per instance against TotalWidth with unlimited height,
            // then reused for every later width and height query.
            if (titlesSizes == null)
            {
                CalculateAndCacheTitlesSizes();
            }
            return titlesSizes.Max(size => size.Width);
        }

        private  void CalculateAndCacheTitlesSizes()
        {
            titlesSizes = _labels.Select(label => label.Item1.MeasureText(TotalWidth.GetValueOrDefault(), double.PositiveInfinity))
                .ToList();
        }

        /// <summary>
        /// Value width is whatever remains of the column after the widest title.
        /// </summary>
        private double GetWidthForValues()
        {
            return _columnSizeWithoutMargins - GetWidthForTitles();
        }

        private double GetHeightForValues()
        {
            return _labels.Select(label => label.Item2.MeasureText(GetWidthForValues(), double.PositiveInfinity))
                .Max(label => label.Height);
        }
    }
}

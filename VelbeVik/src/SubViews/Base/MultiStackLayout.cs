/*
 * Arranges visible children into equal-width columns with spacing between and around them. It
 * returns the full width and the tallest column plus BottomMargin as its size. Regular mode fills
 * columns in reading order, row by row, while compact mode always drops the next child into the
 * shortest column. Both modes share CalcColumnCount, which picks the column count from ColumnWidth
 * or from the available width.
 */
using System.Linq;
using VelbeVik.Base;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Base
{
    public class MultiStackLayout : TileButtonBase2
    {
        public MultiStackLayout()
        {
            CompactLayout = false;
        }

        protected override bool IsDrawable => false;

        public bool CompactLayout { get; set; }
        public double SectionTopMargin { get; set; }
        public double BottomMargin { get; set; }
        public double ColumnSpacing { get; set; }
        public double ColumnWidth { get; set; }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            if (CompactLayout)
            {
                return CompactedLayout(width, height);
            }
            return RegularLayout(width, height);
        }

        private Size RegularLayout(double width, double height)
        {
            // For example, width 800 with three columns and ColumnSpacing 10 leaves 760 after four
            // gaps, giving columns 253 wide; the second column starts at X 273.
            var columnCount = CalcColumnCount(width);
            var horizontalOffset = (columnCount + 1)*ColumnSpacing;
            var columnWidth = System.Math.Floor((width - horizontalOffset)/columnCount);
            double[] posYs = new double[columnCount];
            int currentIndex = 0;
            bool first = true;
            foreach (View child in Children)
            {
                if (child.IsVisible)
                {
                    double posX = currentIndex*columnWidth + (currentIndex + 1)*ColumnSpacing;
                    Size size = child.Measure(columnWidth, double.PositiveInfinity).Request;
                    // SectionTopMargin separates rows, so only the first row of children sits at
                    // the top with no gap.
                    double margin = first ? 0 : SectionTopMargin;
                    child.Layout(GetBounds(posX, posYs[currentIndex] + margin, columnWidth, size.Height));
                    posYs[currentIndex] += size.Height + margin;
                    currentIndex++;
                    if (currentIndex == columnCount)
                    {
                        currentIndex = 0;
                        first = false;
                    }
                }
            }
            return new Size(width, posYs.Max() + BottomMargin);
        }

        private Size CompactedLayout(double width, double height)
        {
            int columnCount = CalcColumnCount(width);
            var horizontalOffset = (columnCount + 1)*ColumnSpacing;
            var columnWidth = System.Math.Floor((width - horizontalOffset)/columnCount);
            double[] posYs = new double[columnCount];
            var currentIndex = 0;
            foreach (View child in Children)
            {
                if (child.IsVisible)
                {
                    // Ties go to the lowest column index, so children first fill the columns from
                    // left to right.
                    var min = posYs.Min();
                    currentIndex = System.Array.IndexOf(posYs, min);
                    // An empty column gets no top margin, so each column's first child starts
                    // flush at the top.
                    var noMargin = min == 0;
                    double posX = currentIndex*columnWidth + (currentIndex + 1)*ColumnSpacing;
                    double margin = noMargin ? 0 : SectionTopMargin;
                    Size size = child.Measure(columnWidth, double.PositiveInfinity).Request;
                    child.Layout(GetBounds(posX, posYs[currentIndex] + margin, columnWidth, size.Height));
                    posYs[currentIndex] += size.Height + margin;
                }
            }
            return new Size(width, posYs.Max() + BottomMargin);
        }

        /// <summary>
        /// Without a ColumnWidth, widths above 700 give three columns, widths above 400 give two,
        /// and anything else gives one.
        /// </summary>
        private int CalcColumnCount(double width)
        {
            int columnCount;
            // With ColumnWidth 250 and width 600, 2.4 truncates to 2 columns; a width narrower
            // than ColumnWidth still yields one column.
            if (ColumnWidth != 0)
            {
                //Custom Width based
                columnCount = System.Convert.ToInt32(System.Math.Truncate(width/ColumnWidth));
                if (columnCount < 1)
                {
                    columnCount = 1;
                }
            } else
            {
                //Default adaptive
                if (width > 700)
                {
                    columnCount = 3;
                }
                else if (width > 400)
                {
                    columnCount = 2;
                }
                else
                {
                    columnCount = 1;
                }
            }
            return columnCount;
        }
    }
}

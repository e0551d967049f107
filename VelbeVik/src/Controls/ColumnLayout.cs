/*
 * Lays out child views in rows of up to ColumnCount tiles, each row as tall as its tallest
 * candidate. Children are measured once at a shared column width. A row takes the next ColumnCount
 * unplaced children in order. A tile that would overflow the right edge ends the row early, and
 * the tile before it is widened to that edge. The margin and spacing delegates are called on every
 * pass, and a changed setting requests a new measure. The returned height is the top margin, the
 * rows and the spacing between them, plus the bottom margin.
 */
using VelbeVik.Utilities.Layout;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace VelbeVik.Controls
{
    /// <summary>
    /// Each layout pass computes the tile rectangles first. They are applied only when a real
    /// layout is asked for.
    /// </summary>
    public class ColumnLayout : ControlsBase.EmptyTileButton
    {
        /// <summary>
        /// These three delegates are invoked unguarded in OnGoodLayout, so they must be set before
        /// the control is measured.
        /// </summary>
        private Func<Thickness> _marginFunc;
        private Func<double> _horizontalItemSpacing;
        private Func<double> _verticalItemSpacing;
        /// <summary>
        /// Divides the usable width in OnGoodLayout and caps how many children a row considers. The
        /// constructor starts it at 2.
        /// </summary>
        private int _columnCount;

        public ColumnLayout()
        {
            ColumnCount = 2;
        }

        public int ColumnCount
        {
            get => _columnCount;
            set
            {
                _columnCount = value;

                // Any layout input changing routes through InvalidateControl so the next pass sees
                // the new value.
                InvalidateControl();
            }
        }

        public Func<double> VerticalItemSpacing
        {
            get => _verticalItemSpacing;
            set
            {
                _verticalItemSpacing = value;

                InvalidateControl();
            }
        }

        public Func<double> HorizontalItemSpacing
        {
            get => _horizontalItemSpacing;
            set
            {
                _horizontalItemSpacing = value;

                InvalidateControl();
            }
        }

        public Func<Thickness> MarginFunc
        {
            get => _marginFunc;
            set
            {
                _marginFunc = value;

                InvalidateControl();
            }
        }

        private void InvalidateControl()
        {
            InvalidateMeasure();
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            // A degenerate size short-circuits before the delegates are invoked or any child is
            // measured.
            if (width < 1 || height < 1)
                return Size.Zero;

            var margin = MarginFunc();
            var horizontalSpacing = HorizontalItemSpacing();
            var verticalSpacing = VerticalItemSpacing();

            // The usable width is split between the columns after margins, safe area and the gaps
            // between columns. Example: width 400, margins 10 and 10, no safe area, 2 columns,
            // spacing 8 gives (400 - 20 - 8) / 2 = 186.
            var maxChildWidth = (width - margin.HorizontalThickness - SafeArea.HorizontalMargins - (ColumnCount - 1) * horizontalSpacing) / ColumnCount;

            var x = margin.Left + SafeArea.Left;
            var y = margin.Top;

            // This working copy shrinks as children are placed. The while loop runs until every
            // child has been removed from it.
            var children = Children.ToList();

            // Every child is measured once with unbounded height. Both the row height and the tile
            // widths read these cached requests.
            var measureCache =
                children.ToDictionary(child => child, child => child.Measure(maxChildWidth, double.PositiveInfinity).Request);

            var layoutInfo = new List<(View, Rectangle)>();

            // Counts the entries in layoutInfo, so layoutInfo[layoutChildCount - 1] is always the
            // most recently placed tile.
            int layoutChildCount = 0;

            while (children.Any())
            {
                var isFirstChildInRow = true;

                // A row considers the next ColumnCount remaining children. Some of them may be
                // deferred to a later row by the overflow break below.
                var rowChildren = children.Take(ColumnCount).ToList();

                // The height uses all candidates, including any that are then pushed to the next
                // row.
                var maxHeight = rowChildren.Max(child => measureCache[child].Height);

                foreach (var child in rowChildren)
                {
                    if (isFirstChildInRow)
                    {
                        isFirstChildInRow = false;
                    }
                    else
                    {
                        x += horizontalSpacing;
                    }

                    var request = measureCache[child];

                    // Start-aligned children keep their measured width plus one spacing, instead
                    // of the column width.
                    if (child.HorizontalOptions.Alignment == LayoutAlignment.Start)
                    {
                        children.Remove(child);
                        layoutInfo.Add((child, new Rectangle(x, y, request.Width + horizontalSpacing, maxHeight)));
                        layoutChildCount++;
                        x += horizontalSpacing + request.Width + horizontalSpacing;
                    }
                    else
                    {
                        // A child after the row's first that would overflow the row ends it, and the
                        // previous tile is stretched to the right edge.
                        if (!ReferenceEquals(child, rowChildren.First()) && x + request.Width > width - margin.Right - SafeArea.Right)
                        {
                            // Because this child is not the row's first, at least one tile from
                            // this row has already been placed, so the index is valid.
                            var previous = layoutInfo[layoutChildCount - 1];
                            var previousBounds = previous.Item2;
                            var newWidth = width - margin.Right - SafeArea.Right - previousBounds.X;

                            layoutInfo[layoutChildCount - 1] =
                                (previous.Item1, new Rectangle(previousBounds.X, previousBounds.Y, newWidth, previousBounds.Height));

                            // Next row!
                            break;
                        }

                        children.Remove(child);
                        // The row's last candidate fills the rest of the row up to the right
                        // margin and safe area. Every other tile gets the shared column width.
                        var actualWidth = ReferenceEquals(child, rowChildren.Last()) ? width - margin.Right - SafeArea.Right - x : maxChildWidth;
                        layoutInfo.Add((child, new Rectangle(x, y, actualWidth, maxHeight)));
                        layoutChildCount++;
                        x += horizontalSpacing + actualWidth;
                    }
                }

                // The next row starts again at the left edge, one row height plus the vertical
                // spacing lower.
                x = margin.Left + SafeArea.Left;
                y += maxHeight + verticalSpacing;
            }

            // The trailing vertical spacing added after the last row is removed. With no children,
            // this leaves top margin + bottom margin - spacing.
            y = y + margin.Bottom - verticalSpacing;

            if (shouldLayout)
            {
                foreach (var layout in layoutInfo)
                {
                    // Rectangles are in layout coordinates and pass through GetBounds before being
                    // applied.
                    layout.Item1.Layout(GetBounds(layout.Item2));
                }
            }

            return new Size(width, y);
        }
    }
}

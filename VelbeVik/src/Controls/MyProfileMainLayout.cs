/*
 * A bordered, vertically stacked panel. Views are registered with per-child spacing and
 * minimum-width flags, and are added to Children lazily at layout time. Each pass measures against
 * a share of the width. If VerticalCenter is set, it first sums the child heights to centre the
 * stack. It then places the children top to bottom, and stores the scaled rectangle that Draw
 * paints as a frame behind them.
 */
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Utilities.Layout;
using System;
using System.Collections.Generic;
using System.Linq;
using SkiaSharp.Views.Forms;
using VelbeVik.Utilities;
using SkiaSharp;
using Xamarin.Forms;


namespace VelbeVik.Controls
{
    public class MyProfileMainLayout : TileButtonBase2
    {
        /// <summary>
        /// Item1 is the view, Item2 adds SpaceBetweenChildren after it, and Item3 asks for a
        /// button's minimum needed width.
        /// </summary>
        private readonly List<Tuple<View, bool, bool>> _childrenWithSpacing;

        private readonly double _leftMargin;
        private readonly double _topMargin;

        private SKRect _innerBorderedRectangle;

        public bool VerticalCenter { get; set; } = true;

        public int PercentageOfAvailableWidth { get; set; } = 70;

        public MyProfileMainLayout()
        {
            _childrenWithSpacing = new List<Tuple<View, bool, bool>>();
            // The margins capture the safe area when the panel is constructed, not when it is laid
            // out.
            _topMargin = AppConstants.StandardSpace + SafeArea.Top;
            _leftMargin = AppConstants.StandardSpace + SafeArea.Left;
        }

        protected override bool IsDrawable => true;

        public double XStart { get; set; }

        public double YStart { get; set; }

        public double SpaceBetweenChildren { get; set; }

        public void AddChildWithSpacing(View child, bool shouldAddSpacing = true, bool minimumWidth = false)
        {
            _childrenWithSpacing.Add(Tuple.Create(child, shouldAddSpacing, minimumWidth));
        }

        /// <summary>
        /// Removes only the first registration of the view from the list. Children is not touched.
        /// An unregistered view is a no-op, because removing the null default finds nothing.
        /// </summary>
        public void RemoveChildWithSpacing(View child)
        {
            _childrenWithSpacing.Remove(_childrenWithSpacing.FirstOrDefault(element => element.Item1 == child));
        }


        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            // Registered views join Children only here, so a view added after construction appears
            // on the next layout pass.
            FillChildren();

            // Example: with 70 percent, width 400 and XStart 20, the result is 70 * 360 / 100 =
            // 252, minus the left margin.
            var availableWidth = PercentageOfAvailableWidth * (width - 2 * XStart) / 100 - _leftMargin;
            var availableHeight = height - _topMargin;

            double startYFromVCenter;


            // Centring needs the total height up front, so every child is measured once here and
            // again in the placement loop.
            if (VerticalCenter)
            {
                double contentHeight = 0;
                foreach (var (child, shouldAddSpacing, _) in _childrenWithSpacing)
                {
                    var request = child.Measure(availableWidth, availableHeight).Request;
                    contentHeight += request.Height + (shouldAddSpacing ? SpaceBetweenChildren : 0);
                }

                // If the content is taller than the available height, the start moves above the
                // top margin.
                startYFromVCenter = _topMargin + (availableHeight - contentHeight) / 2;
            }
            else
            {
                startYFromVCenter = YStart + _topMargin;
            }
            foreach (var (child, shouldAddSpacing, shouldBeMinimumNeededWidth) in _childrenWithSpacing)
            {
                Size request;
                // Only TileButtonBase2 children honour the minimum-width flag. They are measured
                // to their needed width, and never narrower than MinimumButtonWidth.
                if (child is TileButtonBase2 button && shouldBeMinimumNeededWidth)
                {
                    request = button.GoodMeasure(availableWidth, double.PositiveInfinity, MeasureConstraint.WidthUpTo);
                    request.Width = Math.Max(request.Width, AppConstants.MinimumButtonWidth);
                }
                else
                {
                    request = child.Measure(availableWidth, availableHeight).Request;
                }

                // Centred children are centred within availableWidth, not the full width, and
                // never start left of XStart.
                double startX = child.HorizontalOptions.Alignment == LayoutAlignment.Center ? Math.Max(XStart, (availableWidth - request.Width) / 2) : XStart;

                child.Layout(GetBounds(startX, startYFromVCenter, request.Width, request.Height));
                // The last child's spacing is still added when its flag is set, so it counts
                // toward the returned height.
                startYFromVCenter += request.Height + (shouldAddSpacing ? SpaceBetweenChildren : 0);
            }

            startYFromVCenter += AppConstants.StandardSpace;
            // The frame uses the final stacked height, so it always encloses the content laid out
            // in this pass.
            RecalculateInnerRect(width, startYFromVCenter);
            return new Size(width, startYFromVCenter);
        }

        private void FillChildren()
        {
            foreach (var child in _childrenWithSpacing)
            {
                if (!Children.Contains(child.Item1))
                {
                    Children.Add(child.Item1);
                }
            }
        }

        private void RecalculateInnerRect(double width, double height)
        {
            var left = ScaleDimension(_leftMargin);
            var top = ScaleDimension(_topMargin);

            // Width and height subtract twice the margin from the scaled size, leaving the same
            // margin on the far edges.
            _innerBorderedRectangle = SKRect.Create(left, top, ScaleDimension(width) - 2 * left, ScaleDimension(height) - 2 * top);
        }

        /// <summary>
        /// Paints the rectangle from the last layout in the border colour, then fills its
        /// RectBorder(1) with the background to leave an outline.
        /// </summary>
        public override void Draw(object sender, SKPaintSurfaceEventArgs e)
        {
            var bigBorderedRectangle = _innerBorderedRectangle;
            e.Surface.Canvas.DrawRect(bigBorderedRectangle, Colors.BorderColor().ToSKColor().ToPaint());
            e.Surface.Canvas.DrawRect(bigBorderedRectangle.RectBorder(1), Colors.BackgroundColor().ToSKColor().ToPaint());
        }
    }
}

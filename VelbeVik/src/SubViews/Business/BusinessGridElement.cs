/*
 * Lays out a list of icon grid elements, either in rows that wrap or in a single column when
 * DrawVertically is set. In row mode, elements flow left to right and break to a new row when the
 * next one would cross the width. Binding an IEnumerable<BusinessGridElementModel> removes the
 * earlier children and creates one element per model, each bound to its model. Layout also copies
 * DrawVertically into each element's DrawTextRight, so column mode puts text beside the icon.
 */
using System;
using System.Collections.Generic;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Business
{
    public class BusinessGridElement : TileButtonBase2
    {
        /// <summary>
        /// Null until the first matching binding. Layout treats null as having no children and
        /// returns zero height.
        /// </summary>
        private IList<BusinessIconGridElement> _businessIconGridElements;

        public bool DrawVertically { get; set; }

        protected override bool IsDrawable
        {
            get { return false; }
        }

        /// <summary>
        /// Each binding replaces the tracked list and removes the earlier children from Children.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            // A context that is not such a sequence leaves the existing children in place.
            if (BindingContext is IEnumerable<BusinessGridElementModel> elements)
            {
                if (_businessIconGridElements != null)
                {
                    foreach (var oldElement in _businessIconGridElements)
                    {
                        Children.Remove(oldElement);
                    }
                }
                _businessIconGridElements = new List<BusinessIconGridElement>();
                foreach (var element in elements)
                {
                    var newElement = new BusinessIconGridElement();
                    _businessIconGridElements.Add(newElement);
                    newElement.BindingContext = element;
                    Children.Add(newElement);
                }
            }
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            double widthLeft = 0;
            double rowHeight = 0;
            double lastBottom = 0;
            double totalHeight = 0;
            if (_businessIconGridElements != null)
            {
                foreach (var element in _businessIconGridElements)
                {
                    // Set before measuring so that the element's measure uses the chosen
                    // orientation.
                    element.DrawTextRight = DrawVertically;
                    if (!DrawVertically)
                    {
                        var measure = element.GoodMeasure(width, height, MeasureConstraint.Width);
                        // Wrap rule, example at width 300 with a standard space of 8 and elements
                        // 120 wide: the first goes at x 0 and widthLeft becomes 136; the second
                        // goes at 136 and widthLeft becomes 272; the third fails 272 + 120 ≤ 300,
                        // so it starts a new row at x 0, with the row top moved down by the
                        // tallest height in the previous row.
                        if (widthLeft + measure.Width > width)
                        {
                            widthLeft = 0;
                            lastBottom += rowHeight;
                            rowHeight = 0;
                            totalHeight = lastBottom;
                        }
                        element.Layout(GetBounds(widthLeft, lastBottom, measure.Width, measure.Height));
                        // The gap of twice the standard space is added after every element, so it
                        // counts against the width in the next wrap test.
                        widthLeft += measure.Width + AppConstants.StandardSpace*2;

                        rowHeight = rowHeight > measure.Height ? rowHeight : measure.Height;
                        // On the last element, totalHeight becomes the bottom of the final row.
                        // Otherwise it would stop at the top of that row.
                        if (_businessIconGridElements.IndexOf(element) == _businessIconGridElements.Count - 1)
                        {
                            totalHeight = lastBottom + rowHeight;
                        }
                    }
                    else
                    {
                        var measure = element.GoodMeasure(width, height, MeasureConstraint.Width);
                        // In column mode x stays 0 and rowHeight works as the running y. Elements
                        // stack with a ContentMargin gap, so rowHeight ends one margin past the
                        // last element.
                        element.Layout(GetBounds(widthLeft, rowHeight, measure.Width, measure.Height));

                        rowHeight = rowHeight + measure.Height + AppConstants.ContentMargin;
                    }
                }
            }

            // The Max picks whichever running value the active mode filled: totalHeight in row
            // mode, rowHeight in column mode.
            return new Size(width, Math.Max(lastBottom, Math.Max(rowHeight, totalHeight)));
        }
    }

    /// <summary>
    /// One icon with its text lines, bound to a BusinessIconGridElement by BusinessGridElement.
    /// </summary>
    public class BusinessGridElementModel
    {
        public ImageProxy Icon { get; set; }
        public IList<BusinessGridTextItem> Labels { get; set; }
    }
}

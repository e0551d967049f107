/*
 * Stacks the visible children from top to bottom at full width and returns their summed height as
 * the layout size.
 */
using System;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;
namespace VelbeVik.Base.GenericView
{
    /// <summary>
    /// Custom vertical stack layout implemented as button in order to allow attachement of features
    /// </summary>
    public class CustomStackLayout
        : EmptyTileButton
    {
        protected override Size OnGoodLayout(Double width, Double height, Boolean shouldLayout, MeasureConstraint measureConstraint)
        {
            var heightFullfiled = 0.0;
            foreach (var item in Children)
            {
                // Hidden children are neither measured nor placed and add no height.
                if (!item.IsVisible) continue;

                // ButtonSize is the fallback height when a dynamic child reports infinite height.
                double itemHeight = AppConstants.ButtonSize;
                if (item is IDynamicMeasure dynamic)
                {
                    var size = dynamic.GoodMeasure(width, Double.PositiveInfinity, MeasureConstraint.Width);
                    if (!Double.IsPositiveInfinity(size.Height))
                        itemHeight = size.Height;
                }
                else
                {
                    // Other children go through the standard Xamarin.Forms measure with unbounded
                    // height.
                    itemHeight = item.Measure(width, Double.PositiveInfinity, MeasureFlags.None).Request.Height;
                }

                // The same pass both measures and arranges, and positions only advance, so
                // measuring alone gives the same total height as a full layout.
                if (shouldLayout)
                {
                    item.Layout(new Rectangle(0, heightFullfiled, width, itemHeight));
                }

                heightFullfiled += itemHeight;
            }

            return new Size(width, heightFullfiled);
        }
    }
}

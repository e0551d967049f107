/*
 * Converts between pixel offsets and row indexes of a BasicDynamicLayout, using the first child's
 * height as the height of every row. For example, offset 250 with rows 100 high gives row 2, and
 * row 3 maps back to offset 300. GetOffsetToItemAtIndex instead sums the real heights of the
 * earlier children.
 */
using VelbeVik.SubViews.Base;
using System.Linq;

namespace VelbeVik.Utilities
{
    /// <summary>
    /// helper class for calculate offsets for VelbeVik BasicDynamicLayout based view
    /// </summary>
    public static class DynamicLayoutOffsetHelper
    {
        public static int OffsetToIterator(this BasicDynamicLayout layout, int offset)
        {
            var rowHeight = GetRowHeight(layout);
            if (rowHeight <= 0)
            {
                // With no children or a zero height this returns 0 instead of dividing by zero.
                return 0;
            }

            return offset / rowHeight;
        }

        public static int IteratorToOffset(this BasicDynamicLayout layout, int iterator)
        {
            return iterator * GetRowHeight(layout);
        }

        public static int GetRowHeight(BasicDynamicLayout layout)
        {
            if (layout.Children.Count == 0)
            {
                return 0;
            }
            
            // The height is truncated to an int, so 99.6 becomes 99.
            return (int)layout.Children[0].Height; // all childs should be same height
        }

        public static double GetOffsetToItemAtIndex(BasicDynamicLayout layout, int indexOfItem)
        {
            // An index past the child count simply sums every child.
            return layout.Children.Take(indexOfItem).Sum(view => view.Height);
        }
    }
}

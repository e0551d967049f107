/*
 * Draws one corner bracket as two bars, each AppConstants.StandardSpace thick, colored through
 * LineColor. OnGoodLayout positions them from the fixed orientation. Bottom orientations move the
 * horizontal bar down by the full height, and right orientations move the vertical bar right by
 * the full width. The bars can therefore extend one bar thickness beyond the size the method
 * returns.
 */
using System;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.SubViews.Base;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;
using AbsoluteLayout = VelbeVik.SubViews.Base.AbsoluteLayout;

namespace VelbeVik.SubViews.Others
{
    public class Corner : EmptyTileButton
    {
        private readonly CornerOrientation _orientation;
        private readonly AbsoluteLayout _horizontalLine;
        private readonly AbsoluteLayout _verticalLine;
        
        public Corner(CornerOrientation orientation)
        {
            _orientation = orientation;
            
            _horizontalLine = new AbsoluteLayout();
            _verticalLine = new AbsoluteLayout();
            
            Children.Add(_horizontalLine);
            Children.Add(_verticalLine);
        }

        public Color LineColor
        {
            get => _verticalLine.BackgroundColor;
            set
            {
                _verticalLine.BackgroundColor = value;
                _horizontalLine.BackgroundColor = value;
                MakeDirty();
            }
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            // Layout needs finite constraints; an unbounded width or height throws.
            if (double.IsPositiveInfinity(width) || double.IsPositiveInfinity(height))
                throw new Exception("width or height is infinity");
            
            var space = AppConstants.StandardSpace;
            // The horizontal bar starts one thickness in from the left, so it spans space to width
            // + space, while the vertical bar spans 0 to height.
            var horizontalRect = new Rectangle(space, 0, width, space);
            var verticalRect = new Rectangle(0, 0, space, height);
            
            if (_orientation == CornerOrientation.BottomLeft || _orientation == CornerOrientation.BottomRight)
                horizontalRect.Y += height;

            if (_orientation == CornerOrientation.BottomRight || _orientation == CornerOrientation.TopRight)
                verticalRect.X += width;

            // Only BottomLeft needs the vertical bar lengthened to fill the shared corner square.
            // With space 10, width 50 and height 50, the horizontal bar is (10,50,50,10) and the
            // vertical bar becomes (0,0,10,60).
            if (_orientation == CornerOrientation.BottomLeft)
                verticalRect.Height += space;
            
            _horizontalLine.Layout(horizontalRect);
            _verticalLine.Layout(verticalRect);

            // Reports the given size even though bars may lie outside it.
            return new Size(width, height);
        }
    }
}

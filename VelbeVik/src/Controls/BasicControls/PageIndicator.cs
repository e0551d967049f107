/*
 * Draws a horizontally centred row of dots, one per carousel item, with the selected dot in the
 * base text colour and the others in the border colour. The carousel sets ItemsCount and
 * SelectedPosition. It is input-transparent so touches reach the carousel underneath, and it draws
 * nothing when there are fewer than two items.
 */
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Utilities.Layout;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using Xamarin.Forms;

namespace VelbeVik.Controls.BasicControls
{
    public class PageIndicator : TileButtonBase2
    {
        private int _selectedPosition;
        private int _itemsCount;

        public PageIndicator()
        {
            ClearAllViews();
            BackgroundColor = Color.Transparent;
            InputTransparent = true;
        }

        protected override bool IsDrawable => true;

        public override void Draw(object sender, SKPaintSurfaceEventArgs e)
        {
            if (e.Info.Rect.Size != SKSizeI.Empty && _itemsCount > 1)
            {
                var circleSize = EmptyTileButton.ScaleDimension(8);
                var circleSpacing = circleSize;

                // Centres the row: with a surface width of 300, a dot size of 8 and 3 items, the
                // first dot centre is (300 − 48 + 8) / 2 = 130, followed by 146 and 162.
                var xPosition = (e.Info.Rect.Width - (circleSize + circleSpacing) * _itemsCount + circleSpacing) / 2;

                for (int i = 0, position = _selectedPosition; i < _itemsCount; i++)
                {
                    var paint = i == position
                        ? Colors.BaseTextColor().ToSKColor().ToPaint()
                        : Colors.BorderColor().ToSKColor().ToPaint();

                    paint.IsAntialias = true;
                    e.Surface.Canvas.DrawCircle(new SKPoint(xPosition, (e.Info.Rect.Height - circleSize) / 2), circleSize / 2, paint);

                    xPosition += circleSize + circleSpacing;
                }
            }
        }

        public int SelectedPosition
        {
            get => _selectedPosition;
            set
            {
                // Negative positions are stored as their absolute value, matching the carousel's
                // GetCurrentPosition.
                var tempPosition = Math.Abs(value);
                if (tempPosition != _selectedPosition)
                {
                    _selectedPosition = tempPosition;
                    // Posted to the main thread because the carousel sets this after awaiting
                    // animations.
                    Device.BeginInvokeOnMainThread(Invalidate);
                }
            }
        }

        public int ItemsCount
        {
            get => _itemsCount;
            set
            {
                if (value != _itemsCount)
                {
                    _itemsCount = value;
                    Invalidate();
                }
            }
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout,
            MeasureConstraint measureConstraint)
        {
            // Redraws on every layout so the dots are re-centred for the new size.
            Invalidate();
            return new Size(width, height);
        }
    }
}

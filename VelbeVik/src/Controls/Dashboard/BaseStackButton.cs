using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.SubViews.Dashboard;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace VelbeVik.Controls.Dashboard
{
    /// <summary>
    /// Positional helper class for BaseStackButton
    /// </summary>
    public class BaseStackButtonItem
    {
        /// <summary>
        /// The button title
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// The command content key
        /// </summary>
        public string ContentKey { get; set; }
    }

    /// <summary>
    /// Base class for dash board buttons that are displayed as stacked
    /// </summary>
    /// <remarks>This class is implemented here because there are several layout bugs in
    /// DevExpress XF Lay Out control which plagues the DashBoard view for Phone. There a several button
    /// which are displayed together and must be able to overlap without ugly rounded corners of the default
    /// control.
    /// This implementation also uses SKCanvas to draw borders upon Hover Events instead of physical borders
    /// because of the drawing issues presenting themselves on Android platform for Phone.</remarks>
    public abstract class BaseStackButton : TileButton2
    {
        /// <summary>
        /// Half the scaled stroke width, so a 1-unit line drawn at this offset falls fully inside
        /// the canvas instead of being half clipped at the edge.
        /// </summary>
        private static readonly float BorderStartPosition = EmptyTileButton.ScaleDimension(1) / 2;
        private static readonly float BorderOffset = BorderStartPosition;

        private SKRect _rectangle;

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseStackButton"/> class.
        /// </summary>
        protected BaseStackButton()
        {
            BackgroundColor = Color.Transparent;
        }

        /// <summary>
        /// Gets or sets a value indicating whether [display top border].
        /// </summary>
        /// <value><c>true</c> if [display top border]; otherwise, <c>false</c>.</value>
        public bool DisplayTopBorder { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether [display right border].
        /// </summary>
        /// <value><c>true</c> if [display right border]; otherwise, <c>false</c>.</value>
        public bool DisplayRightBorder { get; set; }

        /// <summary>
        /// Gets the left top point.
        /// </summary>
        /// <value>The left top point.</value>
        private static SKPoint LeftTopPoint => new SKPoint(BorderOffset, BorderOffset);

        /// <summary>
        /// Gets the right top point.
        /// </summary>
        /// <value>The right top point.</value>
        private SKPoint RightTopPoint => new SKPoint(_rectangle.Width - BorderOffset, BorderOffset);

        /// <summary>
        /// Gets the right bottom point.
        /// </summary>
        /// <value>The right bottom point.</value>
        private SKPoint RightBottomPoint => new SKPoint(_rectangle.Width - BorderOffset, _rectangle.Height - BorderOffset);

        /// <summary>
        /// Gets the left bottom point.
        /// </summary>
        /// <value>The left bottom point.</value>
        private SKPoint LeftBottomPoint => new SKPoint(BorderOffset, _rectangle.Height - BorderOffset);

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (BindingContext is BaseStackButtonItem item)
            {
                AutomationId = item.ContentKey;
            }
        }

        /// <inheritdoc />
        public override void Draw(object sender, SKPaintSurfaceEventArgs e)
        {
            // The corner points read this rect, so it must be stored before the border path is
            // built.
            _rectangle = e.Info.Rect;
            var canvas = e.Surface.Canvas;

            // Cleared to transparent first so an idle tile shows the parent background under its
            // border.
            canvas.Clear();
            if (IsPressed)
            {
                // Pressed uses a 6-unit inset ring against 4 for hover, so a press reads as a
                // thicker highlight.
                float pressedWidthOffset = ScaleDimension(6);
                canvas.Clear(Colors.SimplePressedColor().ToSKColor());
                canvas.DrawRect(GetHoverClickInnerRectangle(pressedWidthOffset, _rectangle), new SKPaint()
                {
                    Style = SKPaintStyle.Fill,
                    Color = Colors.BackgroundColor().ToSKColor()
                });
            }
            else if (IsHovered)
            {
                // Depicting hovered state
                // Filling the full background with hover color
                // Have to fill the whole background first because else the border often is drawn on top of the
                // Background color from the parent view, which would result in particular in white
                // Text, because we are doing the hover highlighting with background colors
                float widthOffset = ScaleDimension(4);
                canvas.Clear(Colors.SimpleHoverColor().ToSKColor());
                canvas.DrawRect(GetHoverClickInnerRectangle(widthOffset, _rectangle), new SKPaint()
                {
                    Style = SKPaintStyle.Fill,
                    Color = Colors.BackgroundColor().ToSKColor()
                });
            }

            var path = new SKPath();
            // Bottom and left edges are always drawn; top and right are optional so stacked tiles
            // can share one edge line instead of doubling it.
            path.MoveTo(RightBottomPoint);
            path.LineTo(LeftBottomPoint);
            path.LineTo(LeftTopPoint);
            if (DisplayTopBorder)
            {
                path.LineTo(RightTopPoint);
            }

            if (DisplayRightBorder)
            {
                // A new subpath starts at the top right, so the right edge is drawn even when the
                // top edge is skipped.
                path.MoveTo(RightTopPoint);
                path.LineTo(RightBottomPoint);
            }

            var paint = new SKPaint
            {
                Style = SKPaintStyle.Stroke,
                StrokeWidth = ScaleDimension(1),
                Color = Colors.BorderColor().ToSKColor(),
                IsAntialias = true
            };
            canvas.DrawPath(path, paint);
        }

        /// <summary>
        /// Gets the hover click inner rectangle.
        /// </summary>
        /// <param name="offset">The offset.</param>
        /// <param name="outerRect">The outer rect.</param>
        /// <returns>SKRect.</returns>
        private SKRect GetHoverClickInnerRectangle(float offset, SKRect outerRect)
        {
            // Background color is offset by 2 * borderPositionOffset in all directions
            // We use the minus value of the border offset in y direction whenenver there is no top border
            // Instead we have a top border segment until the start of the next button displayed underneath
            // If we dont incorporate the offset, it looks like as if there was a chunk of our border missing,
            // because the hovered part is considered to be part of the button itself
            return new SKRect(
                outerRect.Left + offset + 2 * BorderOffset,
                outerRect.Top + offset + 2 * BorderOffset + (DisplayTopBorder ? 0 : -2*BorderOffset),
                outerRect.Width - offset - 2 * BorderOffset,
                outerRect.Height - offset + (DisplayTopBorder ? 0 : -2*BorderOffset)
            );
        }
    }
}

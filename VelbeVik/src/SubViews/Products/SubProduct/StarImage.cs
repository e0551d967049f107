/*
 * Draws a five-pointed star with SkiaSharp, as an outline, filled, or half filled depending on
 * StarImageKind. Each draw builds a new path that starts at the top point and walks around the
 * center, alternating outer and inner radius points every 36 degrees. The path and the Rotary
 * angle are shared state, so InitializeDrawing must run before each path and FinishDrawing after
 * it. A half-filled star is drawn as two paths: one outlined and one filled.
 */
using VelbeVik.Controls.BasicControls;
using VelbeVik.Utilities;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Products.SubProduct
{
    public  class StarImage : TileButton2
    {
        SKPath Path { get; set; }

        SKPaint Paint { get; set; }

        /// <summary>
        /// Half the image size, scaled; for example, a size of 20 gives an outer radius of 10
        /// before scaling.
        /// </summary>
        float OuterRadius => ScaleDimension(StarImageSize / 2d);

        /// <summary>
        /// A fifth of the image size, giving the star's inner corners; a size of 20 gives 4 before
        /// scaling.
        /// </summary>
        float InnerRadius => ScaleDimension(StarImageSize / 5d);

        /// <summary>
        /// π/5, which is 36 degrees; ten steps make a full turn, covering five outer and five inner
        /// points.
        /// </summary>
        static double Step => (2 * Math.PI) / 10;

        double Rotary { get; set; }

        float Cx { get; set; }

        float Cy { get; set; }

        public int StarImageSize { get; set; }

        StarImageKind _starImageKind;
        public StarImageKind StarImageKind
        {
            get => _starImageKind;
            set
            {
                if (_starImageKind != value)
                {
                    _starImageKind = value;
                    // Redraws only when the kind actually changes.
                    Invalidate();
                }
            }
        }

        public StarImage(int starImageSize)
        {
            StarImageSize = starImageSize;
        }

        public override void Draw(object sender, SKPaintSurfaceEventArgs e)
        {
            // Clears the canvas so the previous star does not show through.
            e.Surface.Canvas.Clear();
            if (StarImageKind == StarImageKind.HalfFilled)
            {
                DrawHalfWhiteStar(e);
                DrawHalfBlackStar(e);
            }
            else
            {
                DrawStar(e);
            }
        }

        void DrawStar(SKPaintSurfaceEventArgs e)
        {
            InitializeDrawing();

            for (var i = 0; i < 5; i++)
            {
                Path.LineTo(PointOnRadius(OuterRadius));
                Rotary += Step;

                Path.LineTo(PointOnRadius(InnerRadius));
                Rotary += Step;
            }

            // Filled stars are stroked and filled; every other kind is outlined only.
            FinishDrawing(e, StarImageKind == StarImageKind.Filled ? SKPaintStyle.StrokeAndFill : SKPaintStyle.Stroke);
        }

        void DrawHalfWhiteStar(SKPaintSurfaceEventArgs e)
        {
            InitializeDrawing();

            // Keeps the outer points at steps 0 to 2 and the inner points at steps 0 to 3. Since y
            // grows downward, this traces the right side from the top down to the bottom inner
            // point, then goes to the next inner point before closing at the top.
            for (var i = 0; i < 5; i++)
            {
                if (i < 3)
                {
                Path.LineTo(PointOnRadius(OuterRadius));
                }
                Rotary += Step;

                if (i < 4)
                {
                Path.LineTo(PointOnRadius(InnerRadius));
                }
                Rotary += Step;
            }

            FinishDrawing(e, SKPaintStyle.Stroke);
        }

        void DrawHalfBlackStar(SKPaintSurfaceEventArgs e)
        {
            InitializeDrawing();

            // Keeps the outer points at steps 3 and 4 and the inner points from step 2 on, tracing
            // the left side from the bottom inner point back up. The path is filled to give the
            // solid half.
            for (var i = 0; i < 5; i++)
            {
                if (i > 2)
                {
                Path.LineTo(PointOnRadius(OuterRadius));
                }
                Rotary += Step;

                if (i > 1)
                {
                Path.LineTo(PointOnRadius(InnerRadius));
                }
                Rotary += Step;
            }

            FinishDrawing(e, SKPaintStyle.StrokeAndFill);
        }

        void InitializeDrawing()
        {
            // Recreated on every draw, so nothing carries over between paths.
            Path = new SKPath { FillType = SKPathFillType.EvenOdd };
            Paint = new SKPaint
            {
                Style = SKPaintStyle.Stroke,
                Color = Colors.StarsColor().ToSKColor(),
                IsAntialias = true,
                StrokeWidth = 1f,
                StrokeJoin = SKStrokeJoin.Miter,
            };

            // 3π/2 points straight up, because screen y grows downward.
            Rotary = 3 * Math.PI / 2;
            Cx = ScaleDimension(StarImageSize / 2d);
            Cy = ScaleDimension(StarImageSize / 2d);

            Path.MoveTo(Cx, Cy - OuterRadius);
        }

        void FinishDrawing(SKPaintSurfaceEventArgs e, SKPaintStyle style)
        {
            // Returns to the starting top point before closing the path.
            Path.LineTo(Cx, Cy - OuterRadius);
            Path.Close();

            Paint.Style = style;
            e.Surface.Canvas.DrawPath(Path, Paint);
        }

        SKPoint PointOnRadius(float radius)
        {
            double tempX = Cx + Math.Cos(Rotary) * radius;
            double tempY = Cy + Math.Sin(Rotary) * radius;
            return new SKPoint((float)tempX, (float)tempY);
        }
    }
}

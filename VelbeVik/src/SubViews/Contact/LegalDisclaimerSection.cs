/*
 * Draws a text section: a bold header above body text that can carry hyperlinks, both placed
 * inside the section's margins. The Header and Content properties forward text to the two labels,
 * and OnGoodLayout measures and stacks them top to bottom. Draw always strokes the left and right
 * edges, and strokes the top and bottom edges only when DisplayTopBorer or DisplayBottomBorder is
 * set. Changing either flag invalidates the surface so the border is redrawn.
 */
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Image;
using VelbeVik.Utilities.Layout;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Contact
{
    public class LegalDisclaimerSection : TileButton2
    {
        protected ExtendedLabel _header;
        protected ExtendedLabelWithHyperlink _content;

        bool _displayBottomBorder;
        bool _displayTopBorer;

        public LegalDisclaimerSection()
        {
            BackgroundColor = Color.Transparent;

            // Drops whatever views the base type added, so the two labels that Init adds become
            // the only children.
            ClearAllViews();

            Init();
        }

        protected override bool IsDrawable => true;

        void Init()
        {
            Margin = new Thickness(4 * AppConstants.StandardSpace, AppConstants.StandardSpace, 4 * AppConstants.StandardSpace, AppConstants.StandardSpace);

            _header = new ExtendedLabel { FontStyle = FontStyleProvider.FSStandardBold, TextColor = Colors.BaseTextColor() };
            Children.Add(_header);

            _content = new ExtendedLabelWithHyperlink { FontStyle = FontStyleProvider.FSStandard, TextColor = Colors.BaseTextColor() };
            Children.Add(_content);
        }

        /// <summary>
        /// Runs Init directly, without the transparent background or the ClearAllViews step of the
        /// parameterless constructor, then fills in both texts.
        /// </summary>
        public LegalDisclaimerSection(string header, string content)
        {
            Init();

            Header = header;
            Content = content;
        }

        public string Header
        {
            get => _header.Text;
            set
            {
                _header.Text = value;
            }
        }

        public string Content
        {
            get => _content.Text;
            set
            {
                _content.Text = value;
            }
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            var distance = 2 * AppConstants.StandardSpace;
            var xMargin = Margin.Left;
            var yMargin = Margin.Top;

            var stackWidth = width - Margin.Left - Margin.Right;

            // Each child is measured against the width inside the left and right margins and the
            // full given height, not the height left after earlier rows.
            var headerSize = _header.Measure(stackWidth, height).Request;
            if (shouldLayout)
                _header.Layout(GetBounds(xMargin, yMargin, headerSize.Width, headerSize.Height));
            yMargin += headerSize.Height + distance;

            var contentSize = _content.Measure(stackWidth, height).Request;
            if (shouldLayout)
                _content.Layout(GetBounds(xMargin, yMargin, contentSize.Width, contentSize.Height));
            yMargin += contentSize.Height + distance;

            // The height is the running offset plus one more gap. For example, with Margin.Top 5,
            // a gap of 10, a header 20 high and content 40 high, the content starts at 5+20+10 =
            // 35, the offset becomes 35+40+10 = 85, and 95 is returned.
            return new Size(width, yMargin + distance);
        }

        public override void Draw(object sender, SKPaintSurfaceEventArgs e)
        {
            e.Surface.Canvas.Clear();

            // The left edge runs from the top-left corner to the bottom-left corner and is always
            // stroked.
            var path = new SKPath();
            path.MoveTo(new SKPoint(e.Info.Rect.Left, e.Info.Rect.Top));
            path.LineTo(new SKPoint(e.Info.Rect.Left, e.Info.Rect.Bottom));

            var point = new SKPoint(e.Info.Rect.Right - EmptyTileButton.ScaleDimension(1), e.Info.Rect.Bottom);
            if (DisplayBottomBorder)
            {
                // With the bottom border on, a line runs from the bottom-left corner to a point
                // one scaled unit above the bottom at the inset right edge.
                path.LineTo(new SKPoint(e.Info.Rect.Right - EmptyTileButton.ScaleDimension(1), e.Info.Rect.Bottom - EmptyTileButton.ScaleDimension(1)));
                // In both branches the pen then jumps to the bottom of the right edge, so the
                // right edge always starts from the same point.
                path.MoveTo(point);
            }
            else
                path.MoveTo(point);

            path.LineTo(new SKPoint(e.Info.Rect.Right - EmptyTileButton.ScaleDimension(1), e.Info.Rect.Top));
            // The top side goes back to the top-left corner only when the top border is requested.
            if (DisplayTopBorer)
                path.LineTo(e.Info.Rect.Left, e.Info.Rect.Top);
            e.Surface.Canvas.DrawPath(path, Colors.BorderColor().ToSKColor().ToPaint(SKPaintStyle.Stroke));
        }

        public bool DisplayTopBorer
        {
            get => _displayTopBorer;
            set
            {
                // Invalidates only on a real change, so assigning the current value again does not
                // redraw.
                if (value != _displayTopBorer)
                {
                    _displayTopBorer = value;

                    Invalidate();
                }
            }
        }

        public bool DisplayBottomBorder
        {
            get => _displayBottomBorder;
            set
            {
                if (value != _displayBottomBorder)
                {
                    _displayBottomBorder = value;

                    Invalidate();
                }
            }
        }
    }
}

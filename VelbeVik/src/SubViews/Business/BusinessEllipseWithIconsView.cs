/*
 * Shows a centered title above a stroked circle, with up to five icon-and-label items placed
 * around the circle. Binding a BusinessEllipseWithIconsItem sets the title text and rebuilds the
 * item views. OnGoodLayout measures the title, stores the vertical offset below it in
 * _yForEllipse, and places each item at a fixed fractional point. Draw reads _yForEllipse to
 * position the circle, so the circle lands below the title only after a layout pass has set that
 * field; before that the offset is zero.
 */
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Controls.Other;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Business
{
    public class BusinessEllipseWithIconsView : TileButtonBase2
    {
        private readonly ExtendedLabel _titleLabel;
        private readonly IList<BusinessIconWithTitleSingleItemView> _businessIconWithTitleSingleItemViews;

        /// <summary>
        /// Offset in layout units from the top of the view to where the circle area begins: the
        /// title height plus three quarters of the content margin. OnGoodLayout writes it and Draw
        /// scales it to surface pixels.
        /// </summary>
        private float _yForEllipse;

        public BusinessEllipseWithIconsView()
        {
            ClearAllViews();

            _businessIconWithTitleSingleItemViews = new List<BusinessIconWithTitleSingleItemView>();
            _titleLabel = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSOurBusinessStandardSubtitleBold,
                HorizontalTextAlignment = TextAlignment.Center,
                Ellipsis = EllipsisMode.MultiLineClip
            };
            Children.Add(_titleLabel);
        }

        /// <summary>
        /// True because this view paints its circle in Draw.
        /// </summary>
        protected override bool IsDrawable
        {
            get { return true; }
        }

        /// <summary>
        /// Each binding removes the item views of the previous binding before adding new ones,
        /// and only the first five stored views are laid out.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            foreach (var oldView in _businessIconWithTitleSingleItemViews)
            {
                Children.Remove(oldView);
            }
            _businessIconWithTitleSingleItemViews.Clear();
            // For any other context, including null, the old items are already gone and the title
            // keeps its previous text.
            if (BindingContext is BusinessEllipseWithIconsItem businessEllipseWithIconsItem)
            {
                _titleLabel.Text = businessEllipseWithIconsItem.Title;
                // The cap of five matches the five positions in the layout table.
                foreach (var item in businessEllipseWithIconsItem.Items.Take(5))
                {
                    var iconWithTitleSingleItemView = new BusinessIconWithTitleSingleItemView
                    {
                        IconSource = item.Icon,
                        Label = item.Title,
                        DrawLabelFirst = item.DrawLabelFirst
                    };
                    Children.Add(iconWithTitleSingleItemView);
                    _businessIconWithTitleSingleItemViews.Add(iconWithTitleSingleItemView);
                }
            }
        }

        public override void Draw(object sender, SKPaintSurfaceEventArgs e)
        {
            // Skips drawing while the surface has no size.
            if (e.Info.Size != SKSize.Empty)
            {
                // A new stroke paint of width 4 is built on every draw.
                SKPaint paint = Colors.RedHoverDark.ToSKColor().ToPaint(SKPaintStyle.Stroke, 4);
                paint.IsAntialias = true;
                // The circle's diameter is height minus ellipseHeight, and its center sits one
                // radius above height, so its bottom touches 80% of the surface height and its top
                // sits at ellipseHeight. Example: surface height 500 and scaled offset 50 give
                // height 400 and ellipseHeight 60, so radius (400-60)/2 = 170 and center y = 230;
                // the top is at 60 and the bottom at 400. The center x is half the surface width.
                float height = e.Info.Height * 0.8f;
                float ellipseHeight = ScaleDimension(_yForEllipse)*1.2f;
                float yCenter = height-(height - ellipseHeight)/2f;
                e.Surface.Canvas.DrawCircle(e.Info.Rect.Width / 2f, yCenter, (height - ellipseHeight) / 2f, paint);
            }
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            // The title is measured at full width with unbounded height, so it wraps to as many
            // lines as it needs and sits at the top.
            var titleMeasure = _titleLabel.MeasureText(width, double.PositiveInfinity);
            _titleLabel.Layout(GetBounds(0, 0, width, titleMeasure.Height));
            _yForEllipse = (float)(titleMeasure.Height + AppConstants.ContentMargin * 0.75);
            // The incoming height is replaced: the item area is 0.8 × width tall plus the offset.
            // Example: width 300, title 40 and margin 16 give _yForEllipse = 40 + 12 = 52 and
            // height = 240 + 52 = 292.
            height = width * 0.8 + _yForEllipse;

            // Five (x, y) item centers: left middle, top center, right middle, bottom right,
            // bottom left. Item i takes row i. With width 300 and height 292 from the example
            // above, item 0 is centered at (30, 198) and item 1 at (150, 95.8).
            var ellipsisCenter = new[,]
            {
                { width * 0.1, height * 0.5 + _yForEllipse },
                { width / 2, height * 0.15 + _yForEllipse },
                { width * 0.9, height * 0.5 + _yForEllipse },
                { width - width / 4, height * 0.9 + _yForEllipse },
                { width * 0.3, height * 0.9  + _yForEllipse}
            };

            // Starts at the title offset and grows to the tallest item height. The returned size
            // adds this below the item area.
            float heights = _yForEllipse;
            // Keeps i within the table's five rows even though binding already limits the item
            // count.
            var itemCount = Math.Min(5, _businessIconWithTitleSingleItemViews.Count);
            for (var i = 0; i < itemCount; i++)
            {
                var item = _businessIconWithTitleSingleItemViews[i];
                var measure = item.GoodMeasure(width, height, MeasureConstraint.Width);
                heights = (float) Math.Max(heights, measure.Height);
                // Centers the item on its x point, then clamps it into [0, width - item width].
                // Example at width 300: an 80-wide item centered at 30 gives -10, clamped to 0;
                // one centered at 270 gives 230, and 230 + 80 > 300, so it becomes 220.
                var xStart = (ellipsisCenter[i, 0] - measure.Width/2);
                xStart = xStart < 0 ? 0
                         : xStart + measure.Width > width ? width - measure.Width
                         : xStart;
                item.Layout(new Rectangle(
                    xStart,
                    ellipsisCenter[i, 1] - measure.Height/1.5,
                    measure.Width,
                    measure.Height));
            }

            return new Size(width, height + heights);
        }
    }
}

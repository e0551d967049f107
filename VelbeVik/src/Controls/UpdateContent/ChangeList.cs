/*
 * Shows a bold title above a vertical list of text lines, one label per string in the binding
 * context, each marked by a small dot on its left. A binding-context change rebuilds the labels.
 * Each layout pass stacks the title and the labels from the top and records each label's vertical
 * centre, and Draw reads those positions, so no dots appear before a layout pass has run.
 */
using System;
using System.Collections.Generic;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;
using SkiaSharp.Views.Forms;

namespace VelbeVik.Controls.UpdateContent
{
    public class ChangeList : TileButtonBase2
    {
        private const int DotSize = 5;
        private readonly IList<ExtendedLabel> _list;
        /// <summary>
        /// Centre Y of each list label; every layout pass refills it and Draw reads it.
        /// </summary>
        private readonly IList<double> _dotYPositions;

        public ChangeList()
        {
            _list = new List<ExtendedLabel>();
            _dotYPositions = new List<double>();

            TitleLabel.FontAttributes = FontAttributes.Bold;
            TitleLabel.FontStyle = FontStyleProvider.FSStandard;
        }

        protected override bool IsDrawable => true;

        public string Title
        {
            get => TitleLabel.Text;
            set => TitleLabel.Text = value;
        }

        protected override void OnBindingContextChanged()
        {
            // A context that is not a sequence of strings returns early and leaves the current
            // labels in place.
            var item = BindingContext as IEnumerable<string>;
            if (item == null)
                return;

            // Labels from earlier contexts are removed from Children before _list is emptied.
            foreach (var oldLabel in _list)
                Children.Remove(oldLabel);
            _list.Clear();

            // Each string, including an empty one or a duplicate, gets its own label, added in
            // order to both _list and Children.
            foreach (var s in item)
            {
                var label = new ExtendedLabel
                {
                    Text = s,
                    FontStyle = FontStyleProvider.FSStandard
                };

                _list.Add(label);
                Children.Add(label);
            }
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            // Cleared first so that repeated measure passes do not pile up stale dot positions.
            _dotYPositions.Clear();
            double currentTranslationY = 0;

            {
                var titleSize = TitleLabel.MeasureText(width, double.PositiveInfinity);
                if (shouldLayout)
                    TitleLabel.Layout(new Rectangle(0, currentTranslationY, width, titleSize.Height));

                currentTranslationY += titleSize.Height;
            }

            double maxLabelWidths = 0;

            foreach (var label in _list)
            {
                // Labels are measured two dot diameters narrower to leave room for the dot column.
                var labelSize = label.MeasureText(width - DotSize * 2, double.PositiveInfinity);

                // The dot sits at the label's vertical middle: with a 20-high title and a 30-high
                // first label, the first dot is at 20 + 15 = 35.
                _dotYPositions.Add(currentTranslationY + (labelSize.Height / 2));

                if (shouldLayout)
                    label.Layout(GetBounds(10, currentTranslationY, labelSize.Width, labelSize.Height));

                currentTranslationY += labelSize.Height;
                maxLabelWidths = Math.Max(labelSize.Width, maxLabelWidths);
            }

            return new Size(width, currentTranslationY);
        }

        public override void Draw(object sender, SkiaSharp.Views.Forms.SKPaintSurfaceEventArgs e)
        {
            var circlePaint = Colors.BaseTextColor().ToSKColor().ToPaint();
            circlePaint.IsAntialias =  true;

            // One circle is drawn for each recorded label; an empty list draws nothing.
            foreach (var y in _dotYPositions)
            {
                e.Surface.Canvas.DrawCircle(new SkiaSharp.SKPoint((float)DotSize / 2, ScaleDimension(y)), (float)DotSize / 2, circlePaint);
            }
        }
    }
}

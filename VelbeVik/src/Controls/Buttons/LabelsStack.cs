/*
 * Stacks a sequence of text labels vertically, each as wide as the control and as tall as its
 * measured text. Both constructors first empty the children list, then add the labels in order
 * with the standard font style. The layout pass walks the same _labels sequence from top to
 * bottom.
 */
using System.Collections.Generic;
using System.Linq;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;

namespace VelbeVik.Controls.Buttons
{
    public class LabelsStack : TileButtonBase2
    {
        private readonly IEnumerable<ExtendedLabel> _labels;

        protected override bool IsDrawable => false;

        /// <summary>
        /// Runs after the base constructor and drops any children it added, so only the labels take
        /// part in layout.
        /// </summary>
        private LabelsStack()
        {
            Children.Clear();
        }

        public LabelsStack(IEnumerable<string> texts)
            : this()
        {
            // ToList runs the Select once here, so IsRightToLeft is read at construction and each
            // label object is created only once, not on every enumeration.
            _labels = texts.Select(text => new ExtendedLabel
            {
                Text = text,
                FontStyle = FontStyleProvider.FSStandard,
                HorizontalTextAlignment = IsRightToLeft ? TextAlignment.End : TextAlignment.Start
            }).ToList();

            foreach (var label in _labels)
            {
                Children.Add(label);
            }
        }

        public LabelsStack(IList<ExtendedLabel> labels)
            : this()
        {
            _labels = labels;

            foreach (var label in _labels)
            {
                Children.Add(label);
                label.FontStyle = FontStyleProvider.FSStandard;
            }
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            var yPosition = 0.0;

            foreach (var label in _labels)
            {
                // Heights add up in order: labels measuring 20, 24 and 20 sit at y 0, 20 and 44,
                // and the returned size is width by 64. The height argument is not used.
                var bestHeight = label.MeasureText(width, double.PositiveInfinity).Height;
                label.Layout(GetBounds(0, yPosition, width, bestHeight));

                yPosition += bestHeight;
            }

            return new Size(width, yPosition);
        }
    }
}

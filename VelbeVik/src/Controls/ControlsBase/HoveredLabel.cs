/*
 * A hover-styled tile whose only child is a text label, sized exactly to its measured text.
 */
using System;
using VelbeVik.Utilities;
using xct = Xamarin.CommunityToolkit.Effects;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;
using M = System.Math;
using VelbeVik.Controls.BasicControls;

namespace VelbeVik.Controls.ControlsBase
{
    public class HoveredLabel : TileButton2
    {
        private readonly ExtendedLabel _extendedLabel;
        private string _label;

        public string Label
        {
            get => _label;
            set
            {
                _label = value;
                if (_extendedLabel != null)
                {
                    _extendedLabel.Text = _label;
                }
            }
        }
        public HoveredLabel(string labelText, Func<FontStyle> fontSize)
        {
            BackgroundColor = Color.Transparent;

            Kind = TileButtonStyle.SimpleHover;

            // Runs before the label is added, so the label is never removed by it.
            ClearAllViews();

            _extendedLabel = new ExtendedLabel()
            {               
                Text = labelText, 
                FontStyle = fontSize
            };

            Children.Add(_extendedLabel);
        }


        /// <summary>
        /// Measures the text at the given width with unbounded height and places it at the top,
        /// mirrored in right-to-left; shouldLayout is ignored, so measuring also lays the label
        /// out.
        /// </summary>
        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {           
            var labelsize = _extendedLabel.MeasureText(width, double.PositiveInfinity);
            _extendedLabel.Layout(GetBounds(0, 0, labelsize.Width, labelsize.Height));                
            return new Size(labelsize.Width, labelsize.Height);
        }
    }
}

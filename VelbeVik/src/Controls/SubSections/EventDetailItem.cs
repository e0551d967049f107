/*
 * Shows a detail row with a left and a right text side by side on a coloured background box, and
 * sizes itself to the taller of the two texts.
 */
using VelbeVik.Controls.BasicControls;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;

namespace VelbeVik.Controls.SubSections
{
    public class EventDetailItem : TileButton2
    {
        private readonly BoxView _backBox;
        private readonly ExtendedLabel _leftLabel;
        private readonly ExtendedLabel _rightLabel;

        public string LeftText
        {
            get => _leftLabel.Text;
            set => _leftLabel.Text = value;
        }

        public string RightText
        {
            get => _rightLabel.Text;
            set => _rightLabel.Text = value;
        }

        public Color RightTextColor
        {
            get => _rightLabel.TextColor;
            set => _rightLabel.TextColor = value;
        }

        public Color ItemColor
        {
            get => _backBox.BackgroundColor;
            set => _backBox.BackgroundColor = value;
        }

        public EventDetailItem()
        {
            HeightRequest = 72;

            _backBox = new BoxView();
            Children.Add(_backBox);

            TitleLabel.HorizontalTextAlignment = TextAlignment.Start;
            _leftLabel = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSStandard,
                HorizontalTextAlignment = TextAlignment.Start
            };
            Children.Add(_leftLabel);

            _rightLabel = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSStandard,
                HorizontalTextAlignment = TextAlignment.Start
            };

            Children.Add(_rightLabel);
        }

        /// <summary>
        /// Lays out with a fixed 20-unit step: each label may use half the width minus 60, the left
        /// one starts at 40 and the right one 20 past the middle. With width 400 the limits are 140
        /// each, the labels sit at 40 and 220, and label heights 30 and 50 give a height of 20 + 50
        /// + 20 = 90.
        /// </summary>
        protected override Size OnGoodLayout(double width, double height, bool performLayout, MeasureConstraint measureConstraint)
        {
            double x = 20;
            double y = 20;

            Size leftMeasure = _leftLabel.MeasureText(width / 2 - x * 3);
            _leftLabel.Layout(GetBounds(x * 2, y, leftMeasure.Width, leftMeasure.Height));

            Size rightMeasure = _rightLabel.MeasureText(width / 2 - x * 3);
            _rightLabel.Layout(GetBounds(width / 2 + x, y, rightMeasure.Width, rightMeasure.Height));

            y += System.Math.Max(leftMeasure.Height, rightMeasure.Height);
            y += 20;

            y = System.Math.Truncate(y);

            // The box starts at the top and runs 20 in from each side, so the labels sit 20 inside
            // it with 20 of padding above and below.
            _backBox.Layout(GetBounds(x, 0, width - 2 * x, y));

            return new Size(width, y);
        }
    }
}

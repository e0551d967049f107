/*
 * Shows an icon button with a bold label to its right, centered vertically on the icon. IconSource
 * and Label pass straight through to the child controls. Layout places the icon at its image size
 * first, because the label's position and width are then computed from the icon's laid-out Width
 * and Height.
 */
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using System;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Business
{
    public class BusinessIconWithTextView : TileButtonBase2
    {
        private readonly IconButton _icon;
        private readonly ExtendedLabel _extendedLabel;

        public BusinessIconWithTextView()
        {
            _extendedLabel = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSOurBusinessStandardSubtitleBold,
            };
            _icon = new IconButton();

            Children.Add(_extendedLabel);
            Children.Add(_icon);
        }

        protected override bool IsDrawable
        {
            get { return false; }
        }

        public ImageProxy IconSource
        {
            get { return _icon.Icon; }
            set { _icon.Icon = value; }
        }

        public string Label
        {
            get { return _extendedLabel.Text; }
            set { _extendedLabel.Text = value; }
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            // Reads the icon's image size directly, so IconSource must be set before layout.
            _icon.Layout(GetBounds(0, 0, _icon.Icon.ImageSize.Width, _icon.Icon.ImageSize.Height));
            var titleMeasure = _extendedLabel.MeasureText(width - _icon.Width - AppConstants.StandardSpace * 2, height );
            // Centers the label on the icon. Example: a 40-tall icon and a 20-tall label put the
            // label at y 10. A label taller than the icon gets a negative y.
            _extendedLabel.Layout(GetBounds(_icon.Width + AppConstants.StandardSpace * 2,
                _icon.Height / 2 - titleMeasure.Height / 2, titleMeasure.Width, titleMeasure.Height));
            var parentHeight = Math.Max(_icon.Height, titleMeasure.Height);
            // Below 160 wide, the height becomes the larger of twice the icon height and the label
            // height plus two standard spaces. Example: a 40-tall icon gives at least 80.
            if (width < 160)
            {
                parentHeight = Math.Max(_icon.Height * 2, titleMeasure.Height + 2 * AppConstants.StandardSpace);
            }

            return new Size(width, parentHeight);
        }
    }
}

/*
 * One item placed around the ellipse: a label and an icon stacked vertically, with the label above
 * the icon by default or below it when DrawLabelFirst is false. Both children get the page
 * background color. The icon is centered horizontally on the label's measured width.
 */
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using System;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Business
{
    public class BusinessIconWithTitleSingleItemView : TileButtonBase2
    {
        private readonly IconButton _icon;
        private readonly ExtendedLabel _label;

        public BusinessIconWithTitleSingleItemView()
        {
            _icon = new IconButton
            {
                BackgroundColor = Colors.BackgroundColor()
            };
            _label = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSBusinessCircleItemTitle,
                BackgroundColor = Colors.BackgroundColor(),
                Margin = new Thickness(10)
            };

            Children.Add(_icon);
            Children.Add(_label);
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
            get { return _label.Text; }
            set { _label.Text = value; }
        }

        /// <summary>
        /// Defaults to true, the same as BusinessEllipseSingleIconWithText;
        /// BusinessEllipseWithIconsView copies the model's value into it.
        /// </summary>
        public bool DrawLabelFirst { get; set; } = true;

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            // A missing icon counts as zero size, so only the label takes up space.
            var iconHeight = _icon.Icon?.ImageSize.Height ?? 0;
            var iconWidth = _icon.Icon?.ImageSize.Width ?? 0;

            // When the label comes second it starts at the icon's height and the icon takes y 0.
            var labelYStart = DrawLabelFirst ? 0 : iconHeight;
            var labelMeasure = _label.MeasureText(width, height);
            _label.Layout(GetBounds(0, labelYStart, labelMeasure.Width, labelMeasure.Height));
            double iconYStart = DrawLabelFirst ? labelMeasure.Height : 0;
            // Centers the icon on the label. Example: a 100-wide label and a 40-wide icon give x
            // 30. An icon wider than the label gets a negative x.
            _icon.Layout(GetBounds((labelMeasure.Width / 2 - iconWidth / 2), iconYStart, iconWidth, iconHeight));

            // Reads the children's laid-out widths. The height adds two standard spaces to the
            // label height plus the icon height.
            return new Size(Math.Max(_label.Width, _icon.Width),
                labelMeasure.Height + _icon.Height + AppConstants.StandardSpace * 2);
        }
    }
}

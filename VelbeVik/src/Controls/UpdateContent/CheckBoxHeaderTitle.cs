/*
 * Lays out a row with a check box on the left, an optional icon after it, and a bold title over a
 * subtitle to the right. Layout reserves horizontal room for the check box, the icon and two
 * standard spaces. It makes the row as tall as the tallest of the text block, the check box and
 * the icon width, and centres the check box and the text in that height. Draw paints the icon into
 * the reserved gap, and both layout and drawing drop the icon on small screens.
 */
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using SkiaSharp.Views.Forms;
using System;
using System.Linq;
using Xamarin.Forms;
using CheckBox = VelbeVik.Controls.BasicControls.CheckBox;

namespace VelbeVik.Controls.UpdateContent
{
    public class CheckBoxHeaderTitle : TileButtonBase2
    {
        private readonly ExtendedLabel _subTitle;
        private readonly CheckBox _checkBox;

        public CheckBoxHeaderTitle()
        {
            _subTitle = new ExtendedLabel();

            Children.Add(_subTitle);

            _checkBox = new CheckBox();
            // Selection changes are raised again as CheckBoxSelectionChanged with null event args,
            // so subscribers can read the new state only through Selected.
            _checkBox.SelectionChanged += (sender, args) => 
                CheckBoxSelectionChanged?.Invoke(sender, null);
            
            Children.Add(_checkBox);

            TitleLabel.FontAttributes = FontAttributes.Bold;
            TitleLabel.FontStyle = FontStyleProvider.FSStandard;
            _subTitle.FontStyle = FontStyleProvider.FSStandard;
        }

        protected override bool IsDrawable => true;

        public event EventHandler CheckBoxSelectionChanged;
        public bool Selected
        {
            get => _checkBox.Selected;
            set => _checkBox.Selected = value;
        }

        public string Title
        {
            get => TitleLabel.Text;
            set => TitleLabel.Text = value;
        }

        public string SubTitle
        {
            get => _subTitle.Text;
            set => _subTitle.Text = value;
        }

        public bool Enabled
        {
            get => _checkBox.IsEnabled;
            set => _checkBox.IsEnabled = value;
        }

        public ImageProxy Icon { get; set; }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            var margin = 2;

            // On small screens, or with no icon, no room is reserved for one, which matches Draw
            // skipping the icon in the same cases.
            float iconWidth = AppConstants.IsSmallScreen || Icon == null ? 0: Icon.ImageSize.Width;
            // amount of space between checkBox and start of text
            double spaceWidth = iconWidth + 2 * AppConstants.StandardSpace + _checkBox.Size;

            var titleSize = TitleLabel.MeasureText(width - spaceWidth, double.PositiveInfinity);
            var subTitleSize = _subTitle.MeasureText(width - spaceWidth, double.PositiveInfinity);

            double textHeight = titleSize.Height + subTitleSize.Height;

            // Row height is the largest of the three values. For example, text 40 high and a 24
            // check box give 40, and the check box is placed at (40 - 24) / 2 = 8.
            var maxHeight = new[]
                {
                    textHeight,
                    _checkBox.Size,
                    iconWidth
                }
                .Max();

            var totalWidth = Math.Max(titleSize.Width, subTitleSize.Width) + spaceWidth;

            _checkBox.Layout(GetBounds(0, (maxHeight - _checkBox.Size) / 2, _checkBox.Size, _checkBox.Size));

            // The text block is centred vertically and then pushed down by the 2-unit margin.
            TitleLabel.Layout(
                GetBounds(spaceWidth, margin + (maxHeight - textHeight) / 2, titleSize.Width, titleSize.Height));
            // The subtitle is placed from TitleLabel.Y, so it depends on the title having been
            // laid out on the line before.
            _subTitle.Layout(
                GetBounds(spaceWidth, TitleLabel.Y + titleSize.Height, subTitleSize.Width, subTitleSize.Height));

            return new Size(totalWidth, maxHeight);
        }

        public override void Draw(object sender, SKPaintSurfaceEventArgs e)
        {
            base.Draw(sender, e);
            
            if (AppConstants.IsSmallScreen)
                return;

            if (Icon != null)
                if (e.Info.Rect != SkiaSharp.SKRectI.Empty)
                {
                    // The icon is centred vertically in the surface and starts one standard space
                    // after the check box, both in scaled pixels.
                    var imageY = (e.Info.Rect.Height - ScaleDimension(Icon.ImageSize.Height)) / 2;
                    var position = new SkiaSharp.SKPoint(ScaleDimension((float)_checkBox.Size) + ScaleDimension(AppConstants.StandardSpace), imageY);
                    Icon.DrawIcon(e.Surface.Canvas, true, position);
                }
        }
    }
}

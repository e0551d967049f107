/*
 * A tile row that shows one attribute label and its value side by side in two equal columns, with
 * a line drawn along its bottom edge. The group button sets Label, Value and IsLinkToDocument
 * right after construction. When the binding context becomes a SubProductDetailGroupViewItem with
 * a ShowDocument command and the flag is set, the row becomes a link: tapping it passes the value
 * text to that command, and the value is underlined.
 */
using VelbeVik.Controls.BasicControls;
using static VelbeVik.Utilities.Extensions;
using VelbeVik.Utilities.Layout;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Products.SubProduct
{
    public class SubProductDetailAttribButton : TileButton2
    {
        private readonly ExtendedLabel _label;

        private readonly ExtendedLabel _value;

        public SubProductDetailAttribButton()
        {
            _label = new ExtendedLabel
            {
                FontStyle = Utilities.FontStyleProvider.FSStandardBoldSingleLine,
            };
            Children.Add(_label);

            _value = new ExtendedLabel
            {
                FontStyle = Utilities.FontStyleProvider.FSStandardSingleLine,
            };
            Children.Add(_value);
        }

        public string Label
        {
            get { return _label.Text; }
            set { _label.Text = value; }
        }

        public string Value
        {
            get { return _value.Text; }
            set { _value.Text = value; }
        }

        /// <summary>
        /// Must be set before the binding context arrives, because it is only checked in
        /// OnBindingContextChanged.
        /// </summary>
        public bool IsLinkToDocument { get; set; } = false;

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // if it is a document we show it then
            if((BindingContext is SubProductDetailGroupViewItem detailGroup) && (detailGroup.ShowDocument != null)  && IsLinkToDocument)
            {
                Command = detailGroup.ShowDocument;
                CommandParameter = _value.Text;
                _value.TextDecorations = TextDecorations.Underline;
                // The underline can change the text's measured size, so the row is marked dirty
                // and laid out again.
                MakeDirty();
                ForceLayout();
            }
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            double space = AppConstants.StandardSpace;

            double top = space;
            double left = space;
            // For example, with width 300 and space 8, halfWidth is (300 - 24) / 2 = 138, the
            // label starts at 8 and the value at 8 + 138 + 8 = 154, ending at 292.
            var halfWidth = (width - 3 * space) / 2d;

            Size size = _label.MeasureText(halfWidth, double.PositiveInfinity);
            // The label gets only its measured width, while the value below is given the full half
            // column.
            _label.Layout(GetBounds(left, top, size.Width, size.Height));

            left += halfWidth + space;

            Size sizeValue = _value.MeasureText(halfWidth, double.PositiveInfinity);
            _value.Layout(GetBounds(left, top, halfWidth, sizeValue.Height));

            // The row height is the taller of the two texts plus a space above and below, e.g.
            // label 20 and value 40 give 8 + 40 + 8 = 56.
            var height2 = System.Math.Max(size.Height, sizeValue.Height);

            top += height2;
            top += space;

            return new Size(width, top);
        }

        public override void Draw(object sender, SKPaintSurfaceEventArgs e)
        {
            base.Draw(sender, e);

            var paint = SkiaSharpHelper.ToPaint(Colors.BorderColor().ToSKColor());

            // The line sits one pixel above the bottom edge of the surface, in surface pixels from
            // e.Info, inset by one pixel at each side.
            e.Surface.Canvas.DrawLine(new SKPoint(1, e.Info.Height - 1), new SKPoint(e.Info.Width - 1, e.Info.Height - 1), paint);
        }
    }
}

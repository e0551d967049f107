/*
 * Shows its binding context as one bulleted, single-line text and sizes itself to exactly that
 * text.
 */
using VelbeVik.Base;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Utilities;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Business
{
    public class BusinessDotText : TileButtonBase2
    {
        public BusinessDotText()
        {
            TitleLabel.FontStyle = FontStyleProvider.FSStandardSingleLine;
        }

        protected override void OnBindingContextChanged()
        {
            // A null or non-string context leaves only the bullet and space, since string
            // concatenation treats null as empty.
            TitleLabel.Text = "• " + (BindingContext as string);
        }

        protected override bool IsDrawable => false;

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, Utilities.Layout.MeasureConstraint measureConstraint)
        {
            var required = TitleLabel.MeasureText(width, height);
            // The label is laid out at the top-left and reported at the text's own size, not the
            // offered width.
            TitleLabel.Layout(GetBounds(0, 0, required.Width, required.Height));
            return new Size(required.Width, required.Height);
        }
    }
}

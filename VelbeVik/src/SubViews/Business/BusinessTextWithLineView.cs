/*
 * Shows selectable text in the price font through the base TitleLabel, and lays its children out
 * as a stack within the given width. BusinessSingleItemView measures it with a width constraint
 * and collapses it when Title is blank.
 */
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Utilities;

namespace VelbeVik.SubViews.Business
{
    public class BusinessTextWithLineView : TileButtonBase2
    {
        public BusinessTextWithLineView()
        {
            TitleLabel.FontStyle = FontStyleProvider.FSPrice;
            TitleLabel.TextColor = Colors.BaseTextColor();
            TitleLabel.IsSelectable = true;
        }

        protected override bool IsDrawable => true;

        /// <summary>
        /// Only the width and shouldLayout reach the stack; height and the measure constraint are
        /// not passed on.
        /// </summary>
        protected override Xamarin.Forms.Size OnGoodLayout(double width, double height, bool shouldLayout, VelbeVik.Utilities.Layout.MeasureConstraint measureConstraint) =>
            VelbeVik.SubViews.Base.ChildrenStack.Layout(Children, width, shouldLayout);

        public string Title
        {
            get => TitleLabel.Text;
            set
            {
                TitleLabel.Text = value;

                // Changing the text marks the view dirty so it is measured and drawn again.
                MakeDirty();
            }
        }
    }
}

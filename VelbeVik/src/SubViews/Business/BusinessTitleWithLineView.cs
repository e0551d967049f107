/*
 * Shows one title in the business element title font, set through Title and stacked to the given
 * width; BusinessSingleItemView builds one for each title-with-line section item.
 */
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Utilities;

namespace VelbeVik.SubViews.Business
{
    public class BusinessTitleWithLineView : TileButtonBase2
    {
        /// <summary>
        /// This is its own label, not the base TitleLabel, and the only child this constructor
        /// adds, so the stack lays out just this text.
        /// </summary>
        private readonly ExtendedLabel _title;

        public BusinessTitleWithLineView()
        {
            _title = new ExtendedLabel { FontStyle = FontStyleProvider.FSOurBusinessElementTitle, TextColor = Colors.BaseTextColor() };
            Children.Add(_title);
        }

        protected override bool IsDrawable => true;

        protected override Xamarin.Forms.Size OnGoodLayout(double width, double height, bool shouldLayout, VelbeVik.Utilities.Layout.MeasureConstraint measureConstraint) =>
            VelbeVik.SubViews.Base.ChildrenStack.Layout(Children, width, shouldLayout);

        /// <summary>
        /// Defaults to true. Nothing in this class reads it.
        /// </summary>
        public bool DrawLine { get; set; } = true;

        public string Title
        {
            get => _title.Text;
            set => _title.Text = value;
        }
    }
}

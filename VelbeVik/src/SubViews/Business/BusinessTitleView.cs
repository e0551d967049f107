/*
 * Shows a title, clipped over several lines when space runs short, above a subtitle label, both in
 * the selected text colour, and stacks its children within the given width. Title and SubtitleText
 * only forward to the two labels.
 */
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Controls.Other;
using VelbeVik.Utilities;

namespace VelbeVik.SubViews.Business
{
    /// <summary>
    /// Title and subtitle tile. The title clips across several lines when it runs out of room.
    /// </summary>
    public class BusinessTitleView : TileButtonBase2
    {
        public ExtendedLabel SubtitleLabel { get; set; }

        public BusinessTitleView()
        {
            TitleLabel.FontStyle = FontStyleProvider.FSTitle;
            TitleLabel.TextColor = Colors.SelectedBaseTextColor();
            TitleLabel.Ellipsis = EllipsisMode.MultiLineClip;

            // The subtitle is added to Children here so the stack lays it out; the title label
            // belongs to the base class.
            SubtitleLabel = new ExtendedLabel { FontStyle = FontStyleProvider.FSPrice, TextColor = Colors.SelectedBaseTextColor() };

            Children.Add(SubtitleLabel);
        }

        protected override bool IsDrawable => true;

        protected override Xamarin.Forms.Size OnGoodLayout(double width, double height, bool shouldLayout, VelbeVik.Utilities.Layout.MeasureConstraint measureConstraint) =>
            VelbeVik.SubViews.Base.ChildrenStack.Layout(Children, width, shouldLayout);

        public string Title
        {
            get => TitleLabel.Text;
            // Unlike BusinessTextWithLineView, setting the text here does not call MakeDirty.
            set => TitleLabel.Text = value;
        }

        public string SubtitleText
        {
            get => SubtitleLabel.Text;
            set => SubtitleLabel.Text = value;
        }

        /// <summary>
        /// Nothing in this class reads this flag.
        /// </summary>
        public bool DrawSubtitle { get; set; }
    }
}

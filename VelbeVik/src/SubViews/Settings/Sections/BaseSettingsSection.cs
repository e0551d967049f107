/*
 * Serves as the base for settings sections. The constructor creates a header-styled title label
 * and adds it as a child. Layout places that title at the top left and reports the full width,
 * with a height equal to the title's height plus a gap. Subclasses call this layout first and
 * start their own rows at the returned height, reading the Spacing it sets.
 */
using VelbeVik.Controls;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Settings.Sections
{
    public abstract class BaseSettingsSection : EmptyTileButton
    {
        protected BaseSettingsSection()
        {
            InitTitle();
        }

        protected void InitTitle()
        {
            GetSectionTitleControl = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSHeader,
                TextColor = Colors.BaseTextColor()
            };

            Children.Add(GetSectionTitleControl);
        }

        public string SectionTitle
        {
            get => GetSectionTitleControl.Text;
            set => GetSectionTitleControl.Text = value;
        }

        protected ExtendedLabel GetSectionTitleControl { get; private set; }

        protected double Spacing;

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            // Spacing is reassigned on every layout pass, so subclasses can read it only after
            // calling this method; if StandardSpace were 8, Spacing would be 24.
            Spacing = AppConstants.StandardSpace * 3;
            var sizeRequest = GetSectionTitleControl.MeasureText(width, double.PositiveInfinity);
            // The title is positioned on every pass, even when shouldLayout is false.
            GetSectionTitleControl.Layout(GetBounds(0, 0, sizeRequest.Width, sizeRequest.Height));
            return new Size(width, sizeRequest.Height + Spacing);
        }
    }
}

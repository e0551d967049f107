/*
 * One picker section of the profile screen: a single ButtonPicker titled with the localized key
 * given to the constructor. When a MyProfileSectionViewModel becomes the binding context, the
 * picker's command, options and preselected keys are taken from it. The section is exactly as
 * large as the picker asks to be, with the picker placed at its origin.
 */
using VelbeVik.Controls.Buttons;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Services.Language;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;

namespace VelbeVik.SubViews.MyProfile
{
    public class MyProfileSection : TileButtonBase2
    {
        private readonly ButtonPicker _industryPicker;

        public MyProfileSection(string titleKey)
        {
            _industryPicker = new ButtonPicker
            {
                Text = titleKey.Localize()
            };
            Children.Add(_industryPicker);
        }

        protected override bool IsDrawable => false;

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            var bindingContext = BindingContext as MyProfileSectionViewModel;
            if (bindingContext == null)
                return;

            _industryPicker.Command = bindingContext.ToggleIndustrySelectionCommand;
            _industryPicker.SetOptions(bindingContext.SectionItems);
            _industryPicker.PreselectOptions(bindingContext.SelectedItems);
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            // The picker is measured even when shouldLayout is false, so measure-only passes still
            // report its size.
            var size = _industryPicker.Measure(width, height).Request;

            if (shouldLayout)
            {
                _industryPicker.Layout(GetBounds(0d, 0d, size.Width, size.Height));
                
            }

            return new Size(size.Width, size.Height);
        }
    }
}

/*
 * Builds a settings section with an image quality chooser and an app theme chooser, stacked below
 * the inherited section title. When the binding context becomes a SettingsViewModel, both pickers
 * are filled from enum names and preselect the model's current values. The change button is bound
 * to the model's command, and the model receives a delegate that reads the quality picker. A theme
 * change is pushed to the model as soon as the theme picker's selection changes, while image
 * quality is only read back through that delegate. Layout measures every child and stacks them
 * vertically, centring the change button.
 */
using System;
using System.Linq;
using VelbeVik.Controls;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Services.Image;
using VelbeVik.Services.Language;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;
using Picker = VelbeVik.Controls.Picker;

namespace VelbeVik.SubViews.Settings.Sections
{
    public class ImageQualitySection : BaseSettingsSection
    {
        private readonly TileButton2 _changeButton;
        private readonly Picker _imageQualityPicker;
        private readonly Picker _themePicker;
        private readonly ExtendedLabel _themeSectionTitleLabel;
        private readonly ExtendedLabel _themePickerTitleLabel;
        private readonly ExtendedLabel _imageQualityTitleLabel;

        public ImageQualitySection()
        {
            SectionTitle = "Image_Quality".Localize();
            _imageQualityTitleLabel = new ExtendedLabel()
            {
                FontStyle = FontStyleProvider.FSStandard,
                TextColor = Colors.BaseTextColor(),
                Text = "CHOOSE_IMAGE_QUALITY".Localize(),
            };
            Children.Add(_imageQualityTitleLabel);
            
            _imageQualityPicker = new Picker
            {
                FlowDirection = IsRightToLeft ? FlowDirection.RightToLeft : FlowDirection.LeftToRight,
            };
            Children.Add(_imageQualityPicker);

            _changeButton = new TileButton2
            {
                Kind = TileButton2.TileButtonStyle.WireFrame,
                WrapText = false,
                Text = "Change_Button".Localize()
            };
            Children.Add(_changeButton);

            _themeSectionTitleLabel = new ExtendedLabel()
            {
                FontStyle = FontStyleProvider.FSHeader,
                TextColor = Colors.BaseTextColor(),
                Text = "Settings_ThemeSectionTitle".Localize()
            };

            Children.Add(_themeSectionTitleLabel);

            _themePickerTitleLabel = new ExtendedLabel()
            {
                FontStyle = FontStyleProvider.FSStandard,
                TextColor = Colors.BaseTextColor(),
                Text = "Settings_ThemePickerTitle".Localize()
            };
            Children.Add(_themePickerTitleLabel);

            _themePicker = new Picker
            {
                FlowDirection = IsRightToLeft
                    ? FlowDirection.RightToLeft
                    : FlowDirection.LeftToRight,
            };

            Children.Add(_themePicker);
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            // The base lays out the section title, sets Spacing and returns the title height plus
            // Spacing; rows below start from that Y, so a 20-high title with Spacing 24 starts
            // them at 44.
            var layoutLocationY = base.OnGoodLayout(width, height, shouldLayout, measureConstraint).Height;

            var titleLabelSizeRequest = _imageQualityTitleLabel.MeasureText(width, double.PositiveInfinity);
            var pickerSizeRequest = _imageQualityPicker.Measure(width, double.PositiveInfinity).Request;
            var buttonResult = _changeButton.Measure(width, double.PositiveInfinity).Request;

            // Every child is measured on each pass but positioned only when shouldLayout is set,
            // so a measure-only pass returns the same height as a real layout.
            if (shouldLayout)
            {
                _imageQualityTitleLabel.Layout(GetBounds(0, layoutLocationY, titleLabelSizeRequest.Width, titleLabelSizeRequest.Height));
            }
            // A label and its picker are separated by half Spacing, while separate groups get a
            // full Spacing.
            layoutLocationY += titleLabelSizeRequest.Height + Spacing / 2;
            if (shouldLayout)
            {
                _imageQualityPicker.Layout(GetBounds(0, layoutLocationY, width, pickerSizeRequest.Height));
            }
            layoutLocationY += pickerSizeRequest.Height + Spacing;
            if (shouldLayout)
            {
                // The button keeps its requested width and is centred horizontally: width 300 and
                // button width 100 give x = 100.
                _changeButton.Layout(GetBounds((width - buttonResult.Width) / 2, layoutLocationY, buttonResult.Width, buttonResult.Height));
            }
            layoutLocationY += buttonResult.Height + Spacing;
            
            var themeTitleSizeRequest = _themeSectionTitleLabel.MeasureText(width, double.PositiveInfinity);
            if (shouldLayout)
            {
                _themeSectionTitleLabel.Layout(GetBounds(0, layoutLocationY, themeTitleSizeRequest.Width, themeTitleSizeRequest.Height));
            }
            layoutLocationY += themeTitleSizeRequest.Height + Spacing;
            
            var themePickerTitleSizeRequest = _themePickerTitleLabel.MeasureText(width, double.PositiveInfinity);
            var themePickerRequest = _themePicker.Measure(width, double.PositiveInfinity).Request;
            if (shouldLayout)
            {
                _themePickerTitleLabel.Layout(GetBounds(0, layoutLocationY, themePickerTitleSizeRequest.Width, themePickerTitleSizeRequest.Height));
            }
            layoutLocationY += themePickerTitleSizeRequest.Height + Spacing / 2;
            if (shouldLayout)
            {
                _themePicker.Layout(GetBounds(0, layoutLocationY, width, themePickerRequest.Height));
            }
            layoutLocationY += themePickerRequest.Height + Spacing;
            
            // The running Y, including the trailing Spacing after the theme picker, becomes the
            // section's height.
            return new Size(width, layoutLocationY);
        }

        protected override void OnBindingContextChanged()
        {
            // Any other binding context leaves the pickers, button and delegate untouched.
            if (!(BindingContext is SettingsViewModel viewModel))
            {
                return;
            }

            SetupImageQualityPicker((int) viewModel.CurrentImageQuality);
            SetupThemePicker(viewModel.AppTheme.ToString());

            _changeButton.Command = viewModel.ChooseImageQualityCommand;

            // The delegate reads the picker when it is invoked, not now, so the view model gets
            // the selection current at that moment; the index is cast straight to ImageQuality, so
            // each item position must equal its enum value.
            viewModel.ChangedImageQuality = () => (ImageQuality) _imageQualityPicker.SelectedIndex;
        }

        private void SetupImageQualityPicker(int selectedIndex)
        {
            // Clearing first keeps repeated binding-context changes from appending duplicate
            // items.
            _imageQualityPicker.Items.Clear();
            // Items follow enum declaration order; localized names change only the display text,
            // not the index mapping. Auto names the same value as Auto_Quality.
            foreach (var qualityName in Enum.GetNames(typeof(ImageQuality)).Where(n => n != nameof(ImageQuality.Auto)))
            {
                _imageQualityPicker.Items.Add(qualityName.Localize());
            }
            _imageQualityPicker.SelectedIndex = selectedIndex;
        }
        
        private void SetupThemePicker(string selectedTheme)
        {
            // The handler is detached while items are rebuilt and the initial selection is set, so
            // filling the picker writes no theme back to the view model; reattaching it only at
            // the end also keeps it from being subscribed twice.
            _themePicker.SelectedIndexChanged -= ThemePickerOnSelectedIndexChanged;
            _themePicker.Items.Clear();

            var themes = Enum.GetNames(typeof(Xamarin.Forms.OSAppTheme)).ToList();
            foreach (var themeName in themes)
            {
                _themePicker.Items.Add(themeName);
            }
            
            // The model's theme is matched by its enum name string; a name not in the list gives
            // IndexOf a result of -1.
            _themePicker.SelectedIndex = themes.IndexOf(selectedTheme);
            _themePicker.SelectedIndexChanged += ThemePickerOnSelectedIndexChanged;
        }

        private void ThemePickerOnSelectedIndexChanged(object sender, EventArgs e)
        {
            // The selected item text is parsed back into OSAppTheme; nothing happens without a
            // SettingsViewModel or if parsing fails.
            if (!(BindingContext is SettingsViewModel viewModel) || !Enum.TryParse<Xamarin.Forms.OSAppTheme>(_themePicker.Items[_themePicker.SelectedIndex], out var themeEnum))
            {
                return;
            }
            
            viewModel.AppTheme = themeEnum;
        }
    }
}

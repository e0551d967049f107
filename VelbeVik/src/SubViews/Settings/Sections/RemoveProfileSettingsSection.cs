/*
 * Offers removal of profile-specific settings, with a fixed explanatory text followed by a
 * centered wire-frame button beneath a localized section title. Init builds the children, and
 * their texts come from translation keys. The only value taken from a SettingsViewModel binding
 * context is the button's command. OnGoodLayout places both children below the height returned by
 * the base section layout and reports the combined height.
 */
using System;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;
using static VelbeVik.Services.Language.LanguageExtensions;

namespace VelbeVik.SubViews.Settings.Sections
{
    /// <summary>
    /// Provides UI to remove user specific settings information.
    /// </summary>
    public class RemoveProfileSettingsSection : BaseSettingsSection
    {
        private TileButton2 _removeProfileSettingsButton;
        private ExtendedLabel _removeProfileSettingsLabel;

        public RemoveProfileSettingsSection()
        {
            Init();
        }

        private void Init()
        {
            SectionTitle = FirstUpper("Settings_RemoveProfileSettingsSection_Title".Localize());
            _removeProfileSettingsButton = new TileButton2
            {
                Kind = TileButton2.TileButtonStyle.WireFrame,
                WrapText = false,
                TranslationKey = "Settings_RemoveProfileSettingsSection_Button"
            };

            Children.Add(_removeProfileSettingsButton);

            _removeProfileSettingsLabel = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSStandard,
                TranslationKey = "Settings_RemoveProfileSettingsSection_Text"
            };
            Children.Add(_removeProfileSettingsLabel);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Without a SettingsViewModel, the button keeps whatever command it had before.
            if (!(BindingContext is SettingsViewModel context))
                return;

            _removeProfileSettingsButton.Command = context.RemoveProfileSettingsCommand;
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            // yPosition begins at the base layout's height. For example, if the base reports 40,
            // the label height is 30 and Spacing is 10, the label sits at y 40 and the button at y
            // 80. The button's height is then added to give the returned total.
            var yPosition = base.OnGoodLayout(width, height, shouldLayout, measureConstraint).Height;

            var buttonRequest = _removeProfileSettingsButton.Measure(width, double.PositiveInfinity).Request;

            var loggedAsTextRequest = _removeProfileSettingsLabel.MeasureText(width, double.PositiveInfinity);
            _removeProfileSettingsLabel.Layout(GetBounds(0, yPosition, loggedAsTextRequest.Width, loggedAsTextRequest.Height));

            yPosition += loggedAsTextRequest.Height + Spacing;
            _removeProfileSettingsButton.Layout(GetBounds((width - buttonRequest.Width) / 2, yPosition,
                buttonRequest.Width, buttonRequest.Height));

            yPosition += buttonRequest.Height;

            return new Size(width, yPosition);
        }

        private string FirstUpper(string s)
        {
            // Null or empty input returns an empty string instead of throwing on s[0]. Otherwise
            // the first character is upper-cased using the current culture and the rest is kept as
            // is.
            if (string.IsNullOrEmpty(s))
                return string.Empty;

            return char.ToUpper(s[0]) + s.Substring(1);
        }
    }
}

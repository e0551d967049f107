/*
 * Shows the logout part of the settings page: a text about the logged-in account and a centered
 * wire-frame logout button. The section title is set once in Init from the localized logout key.
 * The label text and the button command come from a SettingsViewModel when the binding context
 * changes. Layout starts below the height the base section reports.
 */
using VelbeVik.Controls.BasicControls;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;
using static VelbeVik.Services.Language.LanguageExtensions;

namespace VelbeVik.SubViews.Settings.Sections
{
    public class LogoutSection : BaseSettingsSection
    {
        private TileButton2 _logoutButton;
        private ExtendedLabel _loggedAsText;

        public LogoutSection()
        {
            Init();
        }

        private void Init()
        {
            SectionTitle = FirstUpper("Settings_LoginOutButton_Logout".Localize());
            _logoutButton = new TileButton2
            {
                Kind = TileButton2.TileButtonStyle.WireFrame,
                WrapText = false,
                TranslationKey = "Settings_LoginOutButton_Logout"
            };

            Children.Add(_logoutButton);

            _loggedAsText = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSStandard
            };
            Children.Add(_loggedAsText);
        }

        protected override void OnBindingContextChanged()
        {
            // The base handler runs first. A context that is not a SettingsViewModel leaves the
            // label text and the button command untouched.
            base.OnBindingContextChanged();

            if (!(BindingContext is SettingsViewModel context))
                return;

            _logoutButton.Command = context.LogoutCommand;
            // The confirmation text is read only here, so it changes only when the binding context
            // is set again.
            _loggedAsText.Text = context.GetLoginConfirmationText();
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            // Content starts where the base layout ends. The label is left-aligned at x 0, then
            // comes Spacing, then the button centered in the full width.
            var yPosition = base.OnGoodLayout(width, height, shouldLayout, measureConstraint).Height;

            var buttonRequest = _logoutButton.Measure(width, double.PositiveInfinity).Request;

            var loggedAsTextRequest = _loggedAsText.MeasureText(width, double.PositiveInfinity);
            _loggedAsText.Layout(GetBounds(0, yPosition, loggedAsTextRequest.Width, loggedAsTextRequest.Height));

            yPosition += loggedAsTextRequest.Height + Spacing;
            _logoutButton.Layout(GetBounds((width - buttonRequest.Width) / 2, yPosition,
                buttonRequest.Width, buttonRequest.Height));

            yPosition += buttonRequest.Height;

            return new Size(width, yPosition);
        }

        private string FirstUpper(string s)
        {
            // Null or empty input yields an empty string instead of failing on s[0]. Otherwise
            // only the first character is upper-cased, so "logout" becomes "Logout".
            if (string.IsNullOrEmpty(s))
                return string.Empty;

            return char.ToUpper(s[0]) + s.Substring(1);
        }
    }
}

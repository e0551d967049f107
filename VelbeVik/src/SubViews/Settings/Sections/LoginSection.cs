/*
 * Builds a centered prompt for users who already have an account, made of a header-style label
 * above a wire-frame login button. Init creates both children once. The binding context supplies
 * the button's command. OnGoodLayout stacks the two children vertically and returns their total
 * height.
 */
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Services.Language;
using VelbeVik.SubViews.Settings.Interfaces;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Settings.Sections
{
    public class LoginSection : TileButtonBase2
    {
        private ExtendedLabel _description;
        private TileButton2 _loginButton;

        public LoginSection()
        {
            Init();
        }

        private void Init()
        {
            _description = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSHeader,
                TextColor = Colors.BaseTextColor(),
                Text = "If_Already_Have_Account".Localize(),
                HorizontalTextAlignment = TextAlignment.Center
            };

            Children.Add(_description);

            _loginButton = new TileButton2
            {
                Kind = TileButton2.TileButtonStyle.WireFrame,
                WrapText = false,
                TranslationKey = "Login_Button"
            };

            Children.Add(_loginButton);
        }

        protected override bool IsDrawable => false;

        protected override void OnBindingContextChanged()
        {
            // Any other binding context is ignored and leaves the button's previous command in
            // place, so the button gets its command only from an ILoginViewModel.
            if (!(BindingContext is ILoginViewModel context))
                return;

            _loginButton.Command = context.GoToLoginCommand;
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            // The gap unit is three StandardSpace. The top margin is two gaps and the bottom
            // margin is two more. For example, with StandardSpace 5 the gap is 15, and both the
            // top and bottom margins are 30.
            var doubleSpace = AppConstants.StandardSpace * 3;
            // Both children are measured against the full width with unbounded height. Each is
            // then centered horizontally by halving its leftover width.
            var descriptionRequest = _description.MeasureText(width, double.PositiveInfinity);
            var buttonRequest = _loginButton.Measure(width, double.PositiveInfinity).Request;

            var yPos = 2 * doubleSpace;


            _description.Layout(GetBounds((width - descriptionRequest.Width) / 2, yPos, descriptionRequest.Width,
                descriptionRequest.Height));

            yPos += (float)descriptionRequest.Height + doubleSpace;

            _loginButton.Layout(GetBounds((width - buttonRequest.Width) / 2, yPos,
                buttonRequest.Width, buttonRequest.Height));

            // The returned height is the running y position. It therefore includes both margins
            // and the gap between the label and the button.
            yPos += (float)buttonRequest.Height + doubleSpace * 2;

            return new Size(width, yPos);
        }
    }
}

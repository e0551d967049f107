/*
 * Builds a welcome screen with a title, intro text, a distributor opt-in checkbox and proceed/skip
 * buttons stacked in one column inside a scroll view. When the view's binding context becomes a
 * WelcomeVelbeVikViewModel, the view hands the model's login and skip commands and its stored
 * checkbox state to the layout. Tapping proceed swaps all content for a spinner placeholder, and
 * the model's NavigatedBack event swaps it back on the main thread. Checkbox changes go back to
 * the model through the layout's BindingContext.
 */
using System;
using VelbeVik.Base.GenericView;
using VelbeVik.Controls;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Controls.Other;
using VelbeVik.Services.Language;
using VelbeVik.SubViews.InitialLoad.ViewModels;
using VelbeVik.Utilities;
using Xamarin.Forms;
using VelbeVik.Services.Utilities;
using CheckBox = VelbeVik.Controls.BasicControls.CheckBox;
using ContentView = VelbeVik.Base.GenericView.ContentView;

namespace VelbeVik.SubViews.InitialLoad.Views
{
    public class WelcomeVelbeVikLayout : TileButtonBase2
    {
        /// <summary>
        /// Created hidden; it is shown only between a proceed tap and the model's NavigatedBack
        /// event.
        /// </summary>
        private readonly PlaceholderWithSpinnerControl _placeholder;
        private readonly TileButton2 _loginButton;
        private readonly TileButton2 _skipLoginButton;
        private readonly ExtendedLabel _header;
        private readonly ExtendedLabel _headerText;

        private readonly ExtendedLabel _distributorHeader;
        private readonly ExtendedLabel _distributorText;
        private readonly CheckBox _distributorCheckBox;

        public WelcomeVelbeVikLayout()
        {
            ClearAllViews();

            BackgroundColor = Colors.BackgroundColor();

            _placeholder = new PlaceholderWithSpinnerControl {IsVisible = false};
            // The stacking layout places children in the order they are added, so the placeholder
            // sits above the header and the buttons come last.
            Children.Add(_placeholder);

            _header = new ExtendedLabel
            {
                HorizontalTextAlignment = TextAlignment.Start,
                FontStyle = FontStyleProvider.FSTitle,
                TextColor = Colors.BaseTextColor()
            };
            Children.Add(_header);

            _headerText = new ExtendedLabel
            {
                HorizontalTextAlignment = TextAlignment.Start,
                FontStyle = FontStyleProvider.FSLarger,
                LineBreakMode = LineBreakMode.WordWrap,
                TextColor = Colors.BaseTextColor()
            };
            Children.Add(_headerText);

            _distributorHeader = new ExtendedLabel
            {
                HorizontalTextAlignment = TextAlignment.Start,
                FontStyle = FontStyleProvider.FSTileTitle,
                LineBreakMode = LineBreakMode.WordWrap,
                TextColor = Colors.BaseTextColor()
            };
            Children.Add(_distributorHeader);

            _distributorText = new ExtendedLabel
            {
                HorizontalTextAlignment = TextAlignment.Start,
                FontStyle = FontStyleProvider.FSTileSubtitle,
                LineBreakMode = LineBreakMode.WordWrap,
                TextColor = Colors.BaseTextColor()
            };
            Children.Add(_distributorText);

            _distributorCheckBox = new CheckBox()
            {
                IsEnabled = true,
                BackgroundColor = Colors.BackgroundColor()
            };
            _distributorCheckBox.SelectionChanged += DistributorCheckBoxOnSelectionChanged;
            Children.Add(_distributorCheckBox);

            _loginButton = new TileButton2 {Kind = TileButton2.TileButtonStyle.WireFrame};
            Children.Add(_loginButton);
            // Only the proceed button gets a Clicked handler, so skipping runs its command without
            // showing the placeholder.
            _loginButton.Clicked += LoginButtonOnClicked;

            _skipLoginButton = new TileButton2 {Kind = TileButton2.TileButtonStyle.Engage};
            Children.Add(_skipLoginButton);

            // Must run after every control above exists, since it assigns text to each of them.
            ReloadTranslations();
        }

        protected override bool IsDrawable => true;

        /// <summary>
        /// The height constraint and measure constraint are ignored, and children are laid out by
        /// width alone.
        /// </summary>
        protected override Xamarin.Forms.Size OnGoodLayout(double width, double height, bool shouldLayout, VelbeVik.Utilities.Layout.MeasureConstraint measureConstraint) =>
            VelbeVik.SubViews.Base.ChildrenStack.Layout(Children, width, shouldLayout);

        /// <summary>
        /// The layout gets its BindingContext from the enclosing view. Without a
        /// WelcomeVelbeVikViewModel the choice is not saved.
        /// </summary>
        private void DistributorCheckBoxOnSelectionChanged(object sender, bool e)
        {
            (BindingContext as WelcomeVelbeVikViewModel)?.SetDistributorConfigKeyValue(e);
        }

        private void ReloadTranslations()
        {
            _placeholder.Text = "WelcomeVelbeVik_PlaceholderText".Localize();
            _header.Text = "WelcomeVelbeVik_HeaderTitle".Localize();
            _headerText.Text = "WelcomeVelbeVik_HeaderText".Localize();
            _loginButton.Text = "WelcomeVelbeVik_ProceedButtonText".Localize();
            _skipLoginButton.Text = "WelcomeVelbeVik_SkipButtonText".Localize();
            _distributorHeader.Text = "WelcomeVelbeVik_DistributorHeaderTitle".Localize();
            _distributorText.Text = "WelcomeVelbeVik_DistributorHeaderText".Localize();
            _distributorCheckBox.Text = "WelcomeVelbeVik_DistributorCheckBoxText".Localize();
        }

        /// <summary>
        /// The button's bound LoginCommand still runs as well. This handler only switches the
        /// screen to the spinner state.
        /// </summary>
        private void LoginButtonOnClicked(object sender, EventArgs e)
        {
            SetPlaceholderVisibility(true);
        }

        /// <summary>
        /// Visibility is exclusive: passing true shows the placeholder and hides the seven other
        /// controls, and passing false does the reverse.
        /// </summary>
        public void SetPlaceholderVisibility(bool visible)
        {
            _placeholder.IsVisible = visible;

            _header.IsVisible = !visible;
            _headerText.IsVisible = !visible;
            _loginButton.IsVisible = !visible;
            _skipLoginButton.IsVisible = !visible;
            _distributorHeader.IsVisible = !visible;
            _distributorText.IsVisible = !visible;
            _distributorCheckBox.IsVisible = !visible;
        }

        /// <summary>
        /// Write-only: each assignment replaces the button's command. It is set from the view
        /// whenever a matching view model is bound.
        /// </summary>
        public Services.Utilities.DelegateCommand LoginCommand
        {
            set => _loginButton.Command = value;
        }

        public Services.Utilities.DelegateCommand SkipLoginCommand
        {
            set => _skipLoginButton.Command = value;
        }

        /// <summary>
        /// Pushes the model's value once. Later changes to the model property do not reach the
        /// checkbox unless the binding context is set again.
        /// </summary>
        public bool IsDistributorCheckBoxSelected
        {
            set => _distributorCheckBox.Selected = value;
        }
    }

    public class WelcomeVelbeVikView : ContentView
    {
        private readonly WelcomeVelbeVikLayout _layout;

        public WelcomeVelbeVikView()
        {
            BackgroundColor = Colors.BackgroundColor();
            _layout = new WelcomeVelbeVikLayout();

            // The scroll view lets the stacked content scroll when it is taller than the screen.
            var scrollView = new PositionScrollView {Content = _layout};
            Content = scrollView;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Any other binding context leaves the commands and checkbox as they were.
            if (BindingContext is WelcomeVelbeVikViewModel vm)
            {
                _layout.LoginCommand = vm.LoginCommand;
                _layout.SkipLoginCommand = vm.SkipLoginCommand;
                _layout.IsDistributorCheckBoxSelected = vm.IsDistributorCheckBoxSelected;

                // A handler is added on each change to a matching model, and it is not removed
                // here.
                vm.NavigatedBack += (sender, args) =>
                {
                    // Marshalling to the main thread means the controls are changed on the UI
                    // thread whichever thread raises NavigatedBack.
                    Device.BeginInvokeOnMainThread(()=> _layout.SetPlaceholderVisibility(false));
                };
            }
        }
    }
}

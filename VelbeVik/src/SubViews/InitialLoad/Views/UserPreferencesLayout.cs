/*
 * Builds the first-start preferences form in code and wires it to a UserPreferencesViewModel only
 * once one arrives as the binding context. The constructor creates every control and stacks the
 * sections, disclaimer, policy link, checkbox and buttons in a MyProfileMainLayout inside a
 * ScrollView, while the header and header text sit directly in this view's Children.
 * OnBindingContextChanged passes each section its own sub view model, copies the initial checkbox
 * state and assigns the button commands. After that, checkbox toggles flow back to the view model
 * through the SelectionChanged handler.
 */
using VelbeVik.Base.GenericView;
using VelbeVik.Controls;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Services.Language;
using VelbeVik.SubViews.InitialLoad.ViewModels;
using VelbeVik.SubViews.MyProfile;
using VelbeVik.SubViews.Products;
using VelbeVik.Utilities.Image;
using System.Linq;
using VelbeVik.Utilities;
using Xamarin.Forms;
using CheckBox = VelbeVik.Controls.BasicControls.CheckBox;

namespace VelbeVik.SubViews.InitialLoad.Views
{
    /// <summary>
    /// First-start profile form: industries, relationship, optional product groups, disclaimer,
    /// policy link, filter checkbox, then proceed, skip and back buttons, all in one scroll view.
    /// </summary>
    public class UserPreferencesLayout : TileButtonBase2
    {
        private readonly MyProfileSection _selectYourIndustriesSection;
        private readonly MyProfileSection _relationshipSection;
        /// <summary>
        /// Nullable because it is assigned only under the AppConstants.InChina branch of the
        /// constructor, and every later use repeats that check.
        /// </summary>
        private readonly MyProfileSection? _productGroupSection;
        private readonly CheckBox _filterProductsCheckBox;
        private readonly ExtendedLabel _header;
        private readonly ExtendedLabel _headerText;
        private readonly GoToButton _goToPolicy;
        private readonly ScrollView _mainScrollView;
        private readonly TileButton2 _proceedButton;
        private readonly TileButton2 _skipButton;
        private readonly TileButton2 _navigateBackButton;
        private readonly MyProfileMainLayout _centeredLayout;

        public UserPreferencesLayout()
        {
            // The header and header text are added to this view's own Children, not to
            // _centeredLayout, so they are not inside the scroll view.
            _header = new ExtendedLabel
            {
                HorizontalTextAlignment = TextAlignment.Start,
                TextColor = Colors.BaseTextColor(),
                Text = "UserPreferences_HeaderTitle".Localize(),
                FontStyle = FontStyleProvider.FSTitle
            };
            Children.Add(_header);
            
            _headerText = new ExtendedLabel
            {
                HorizontalTextAlignment = TextAlignment.Start,
                TextColor = Colors.BaseTextColor(),
                Text = "UserPreferences_HeaderText".Localize(),
                FontStyle = FontStyleProvider.FSLarger,
                LineBreakMode = LineBreakMode.WordWrap
            };
            Children.Add(_headerText);

            _selectYourIndustriesSection = new MyProfileSection("MyProfile_YourIndustry");
            _relationshipSection = new MyProfileSection("User_Profile_Relationship");

            // All form content below the header goes into this layout. The spacing is half of
            // AppConstants.ContentMargin, and the start offsets are three and two StandardSpace
            // units.
            _centeredLayout = new MyProfileMainLayout
            {
                VerticalCenter = false,
                SpaceBetweenChildren = AppConstants.ContentMargin / 2,
                XStart = 3 * AppConstants.StandardSpace,
                YStart = 2 * AppConstants.StandardSpace,
                PercentageOfAvailableWidth = 100
            };

            // Children appear in the order they are added, so industries come before relationship,
            // and relationship before the optional product groups.
            _centeredLayout.AddChildWithSpacing(_selectYourIndustriesSection);
            _centeredLayout.AddChildWithSpacing(_relationshipSection);

            // The product group section exists only when InChina is set; otherwise the field stays
            // null.
            if (AppConstants.InChina)
            {
                _productGroupSection = new MyProfileSection("User_Profile_ProductGroup");
                _centeredLayout.AddChildWithSpacing(_productGroupSection);
            }
            
            var disclaimerMessage = new ExtendedLabel
            {
                Text = "MyProfile_FooterInfo".Localize()
            };
            // The disclaimer is added with false as the second argument, unlike the other
            // children.
            _centeredLayout.AddChildWithSpacing(disclaimerMessage, false);

            _goToPolicy = new GoToButton
            {
                Text = "MyProfile_ReadPolicy".Localize(),
                Icon = SvgImageProvider.ShowMoreIconSource,
                AutomationId = "ReadPolicyBtn"
            };
            _centeredLayout.AddChildWithSpacing(_goToPolicy);

            _filterProductsCheckBox = new CheckBox
            {
                IsEnabled = true,
                BackgroundColor = Color.Transparent,
                Text = "MyProfile_FilterProductsInfo".Localize()
            };

            // Each toggle is written straight through to the view model, so there is no separate
            // save step for this setting.
            _filterProductsCheckBox.SelectionChanged += FilterProductsCheckBoxOnSelectionChanged;
            _centeredLayout.AddChildWithSpacing(_filterProductsCheckBox);

            _proceedButton = new TileButton2
            {
                Text = "UserPreferences_ProceedButtonText".Localize(),
                Kind = TileButton2.TileButtonStyle.Engage,
                HeightRequest = AppConstants.PushButtonHeight,
                HorizontalOptions = LayoutOptions.Center
            };

            // The three buttons are added with two extra true arguments, unlike the sections, the
            // policy link and the checkbox.
            _centeredLayout.AddChildWithSpacing(_proceedButton, true, true);

            _skipButton = new TileButton2
            {
                Text = "UserPreferences_SkipButtonText".Localize().Substring(0, 1) + "UserPreferences_SkipButtonText".Localize().Substring(1).ToLower(),
                Kind = TileButton2.TileButtonStyle.WireFrame,
                HeightRequest = AppConstants.PushButtonHeight,
                HorizontalOptions = LayoutOptions.Center
            };

            _centeredLayout.AddChildWithSpacing(_skipButton, true, true);

            _navigateBackButton = new TileButton2
            {
                Text = "UserPreferences_NavigateBackText".Localize(),
                Kind = TileButton2.TileButtonStyle.WireFrame,
                HeightRequest = AppConstants.PushButtonHeight,
                HorizontalOptions = LayoutOptions.Center
            };

            _centeredLayout.AddChildWithSpacing(_navigateBackButton, true, true);

            // The scroll view wraps the whole centered layout, so every section and button scrolls
            // together.
            _mainScrollView = new ScrollView
            {
                Content = _centeredLayout
            };

            // Children ends up holding the header, the header text and the scroll view, in that
            // order, and OnGoodLayout passes them in this order.
            Children.Add(_mainScrollView);
        }

        protected override bool IsDrawable => true;

        /// <summary>
        /// Only width and shouldLayout reach ChildrenStack.Layout. The height and measureConstraint
        /// arguments are ignored.
        /// </summary>
        protected override Xamarin.Forms.Size OnGoodLayout(double width, double height, bool shouldLayout, VelbeVik.Utilities.Layout.MeasureConstraint measureConstraint) =>
            VelbeVik.SubViews.Base.ChildrenStack.Layout(Children, width, shouldLayout);

        protected override void OnBindingContextChanged()
        {
            // The base call runs first, so the base handling of the new context is done before the
            // children are rebound.
            base.OnBindingContextChanged();
            // Any other binding context type, including null, leaves the sections and the commands
            // bound to the previous view model.
            if (BindingContext is UserPreferencesViewModel viewModel)
            {
                // Each section receives its own sub view model, not the page view model.
                _relationshipSection.BindingContext = viewModel.RelationshipSectionViewModel;
                _selectYourIndustriesSection.BindingContext = viewModel.IndustriesSectionViewModel;

                if (AppConstants.InChina)
                {
                    // Relies on the section having been created under the same InChina check in
                    // the constructor.
                    _productGroupSection!.BindingContext = viewModel.ProductGroupSectionViewModel;
                }

                // Sets the initial state from the view model. This may raise SelectionChanged and
                // write the same value back.
                _filterProductsCheckBox.Selected = viewModel.FilterProductsCheckBoxSelected;
                // Assigning the commands replaces any set by an earlier binding context, so a
                // rebind never leaves stale commands attached.
                _proceedButton.Command = viewModel.ProceedButtonCommand;
                _skipButton.Command = viewModel.SkipButtonCommand;
                _goToPolicy.Command = viewModel.GoToThePrivatePolicySiteCommand;
                _navigateBackButton.Command = viewModel.NavigateBackCommand;

                // When there are no relationship items, the section is removed from the layout. It
                // is never added back if a later binding context has items.
                if (!viewModel.RelationshipSectionViewModel.SectionItems.Any())
                {
                    _centeredLayout.RemoveChildWithSpacing(_relationshipSection);
                }
            }
        }

        /// <summary>
        /// Does nothing unless the binding context is a UserPreferencesViewModel.
        /// </summary>
        private void FilterProductsCheckBoxOnSelectionChanged(object sender,  bool e)
        {
            (BindingContext as UserPreferencesViewModel)?.SetFilterProductsConfigKeyValue(e);
        }
    }
}

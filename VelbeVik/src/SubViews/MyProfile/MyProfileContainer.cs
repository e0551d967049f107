/*
 * Builds the profile screen: a title bar fixed at the top, with a scroll view below it. The scroll
 * view holds a vertical stack of picker sections, a footer label, a policy link, a filter-products
 * check box and a confirm button. All controls are created once in the constructor. When a
 * MyProfileViewModel arrives as binding context, each section gets its own section view model, and
 * the buttons and check box are wired to the view model's commands and values. Check box changes
 * flow back to the view model, and OnGoodLayout gives the scroll view all height left under the
 * title bar.
 */
using System.Linq;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Services.Language;
using VelbeVik.SubViews.Products;
using VelbeVik.Utilities.Image;
using VelbeVik.Utilities.Layout;
using VelbeVik.Controls;
using Xamarin.Forms;

namespace VelbeVik.SubViews.MyProfile
{
    public class MyProfileContainer : TileButtonBase2
    {
        private readonly ScrollView _mainScrollView;
        private readonly ProductTitleBar _titleBar;
        private readonly GoToButton _goToPolicy;
        private readonly TileButton2 _okButton;
        private readonly VelbeVik.Controls.BasicControls.CheckBox _filterProductsCheckBox;
        private readonly MyProfileSection _selectYourIndustriesSection;
        private readonly MyProfileSection _relationshipSection;
        private readonly MyProfileSection _productGroupSection;
        private readonly MyProfileMainLayout _centeredLayout;

        public MyProfileContainer()
        {
            BackgroundColor = Colors.BackgroundColor();

            _okButton = new TileButton2
            {
                Text = "MyProfile_ConfirmationButtonText".Localize(),
                Kind = TileButton2.TileButtonStyle.WireFrame,
                HeightRequest = AppConstants.PushButtonHeight,
                WidthRequest = 4 * AppConstants.ButtonSize,
                FontStyle = Utilities.FontStyleProvider.FSStandard,
                HorizontalOptions = LayoutOptions.Center,
                AutomationId = "OkBtn"
            };
            var footerInfoLabel = new ExtendedLabel
            {
                Text = "MyProfile_FooterInfo".Localize()
            };
            _goToPolicy = new GoToButton
            {
                Text = "MyProfile_ReadPolicy".Localize(),
                Icon = SvgImageProvider.ShowMoreIconSource,
                AutomationId = "ReadPolicyBtn"
            };
            _filterProductsCheckBox = new VelbeVik.Controls.BasicControls.CheckBox
            {
                IsEnabled = true,
                BackgroundColor = Color.Transparent,
                Text = "MyProfile_FilterProductsInfo".Localize()
            };
            // Each change of the check box is pushed to the view model straight away, not on
            // confirm.
            _filterProductsCheckBox.SelectionChanged += FilterProductsCheckBoxOnSelectionChanged;

            _titleBar = new ProductTitleBar(true)
            {
                TranslationKey = "MyProfile_Welcome",
                Subtitle = "MyProfile_ThankYou".Localize()
            };
            _selectYourIndustriesSection = new MyProfileSection("MyProfile_YourIndustry");
            _relationshipSection = new MyProfileSection("User_Profile_Relationship");

            _centeredLayout = new MyProfileMainLayout
            {
                VerticalCenter = false,
                SpaceBetweenChildren = AppConstants.ContentMargin,
                XStart = 3 * AppConstants.StandardSpace,
                YStart = 2 * AppConstants.StandardSpace,
                PercentageOfAvailableWidth = 100
            };
            _centeredLayout.AddChildWithSpacing(_selectYourIndustriesSection);
            _centeredLayout.AddChildWithSpacing(_relationshipSection);
            // The product-group section is only created and added under this flag, so otherwise
            // _productGroupSection stays null; its later use in OnBindingContextChanged is guarded
            // by the same flag.
            if (AppConstants.InChina)
            {
                _productGroupSection = new MyProfileSection("User_Profile_ProductGroup");
                _centeredLayout.AddChildWithSpacing(_productGroupSection);
            }
            _centeredLayout.AddChildWithSpacing(footerInfoLabel, false);
            _centeredLayout.AddChildWithSpacing(_goToPolicy);
            _centeredLayout.AddChildWithSpacing(_filterProductsCheckBox);
            _centeredLayout.AddChildWithSpacing(_okButton);

            _mainScrollView = new ScrollView
            {
                Content = _centeredLayout
            };
            // The title bar is a direct child rather than part of the scrolled layout, so it stays
            // in place while the sections scroll.
            Children.Add(_titleBar);
            Children.Add(_mainScrollView);
        }

        protected override bool IsDrawable => false;

        /// <summary>
        /// The view model is looked up at each change, so a change made while the binding context
        /// is not a MyProfileViewModel is dropped.
        /// </summary>
        private void FilterProductsCheckBoxOnSelectionChanged(object sender, bool e)
        {
            (BindingContext as MyProfileViewModel)?.SetFilterProductsConfigKeyValue(e);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            var mpViewModel = BindingContext as MyProfileViewModel;
            // Any other binding context, null included, leaves the controls without commands or
            // section view models.
            if (mpViewModel == null)
                return;

            _relationshipSection.BindingContext = mpViewModel.RelationshipSectionViewModel;
            _selectYourIndustriesSection.BindingContext = mpViewModel.IndustriesSectionViewModel;
            if (AppConstants.InChina)
            {
                _productGroupSection.BindingContext = mpViewModel.ProductGroupSectionViewModel;
            }

            _okButton.Command = mpViewModel.OkButtonCommand;
            _goToPolicy.Command = mpViewModel.GoToThePrivatePolicySiteCommand;
            _filterProductsCheckBox.Selected = mpViewModel.FilterProductsCheckBoxSelected;

            // When the relationship view model has no items, its section is taken out of the
            // layout; nothing in this class adds it back on a later binding context change.
            if (!mpViewModel.RelationshipSectionViewModel.SectionItems.Any())
            {
                _centeredLayout.RemoveChildWithSpacing(_relationshipSection);
            }
        }

        /// <summary>
        /// Example: with width 400 and ContentMargin 16, the inner width w is 368. With
        /// StandardSpace 8 and a title bar 60 high, the title bar sits at y 16 and is shifted right
        /// by StandardSpace less its own margin. The scroll view starts at y = 16 + 8 + 60 = 84,
        /// with height height - 84. The full offered size is returned whether or not children are
        /// laid out.
        /// </summary>
        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            if (shouldLayout)
            {
                var margin = AppConstants.ContentMargin;
                var w = width - 2 * margin;
                var titleBarSize = _titleBar.Measure(w, height).Request;
                double y = AppConstants.ContentMargin;
                var standardSpace = AppConstants.StandardSpace;
                _titleBar.Layout(GetBounds(standardSpace + margin - _titleBar.Margin(), y, titleBarSize.Width, titleBarSize.Height));
                
                var topHeight = standardSpace + titleBarSize.Height;
                y += topHeight;
                var x = margin;
                _mainScrollView.Layout(GetBounds(x, y, w, height - y));
            }

            return new Size(width, height);
        }
    }
}

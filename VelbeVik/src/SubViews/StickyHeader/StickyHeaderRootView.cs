/*
 * Builds a page's header from an image, a title bar, a description label and a profile button, all
 * inside one absolute layout in the base scroller. When the binding context becomes a
 * StickyHeaderRootViewModel, the view model is initialized if needed and its values are copied
 * into the controls. Placeholder mode shows the description and button, and product mode shows the
 * image, title bar and description. LayoutChildren places the controls by hand, using separate
 * arithmetic for small screens and other screens, and parks controls unused by the current mode at
 * zero size. The _showMyProfilePlaceholder flag links the binding step to the layout step.
 */
using VelbeVik.Base.GenericView;
using VelbeVik.Base.GenericViewModel;
using VelbeVik.Controls;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Services.Language;
using VelbeVik.SubViews.Base;
using VelbeVik.SubViews.Products;
using VelbeVik.Utilities;
using System;
using System.Linq;
using Xamarin.Forms;

namespace VelbeVik.SubViews.StickyHeader
{
    /// <summary>
    /// The dynamic top view to be used on pages. It is used with <see cref="StickyHeaderRootViewModel"/> as the DataContext.
    /// </summary>
    public class StickyHeaderRootView : BindableContextBase<StickyHeaderRootViewModel>, IStickyHeaderContent
    {
        /// <summary>
        /// The right side image.
        /// </summary>
        private readonly FocalImageButton _image;

        /// <summary>
        /// The description label.
        /// </summary>
        private readonly ExtendedLabel _description;

        /// <summary>
        /// The title-bar control, containing Title and SubTitle.
        /// </summary>
        private readonly ProductTitleBar _titleBar;

        /// <summary>
        /// The main layout for the info in the dynamic top.
        /// </summary>
        private readonly SimpleAbsolute _mainLayout;

        /// <summary>
        /// TileButton to navigate to My profile
        /// </summary>
        private readonly TileButton2 _goToMyProfileButton;

        /// <summary>
        /// True if we should show profile placeholder
        /// </summary>
        private bool _showMyProfilePlaceholder;

        /// <summary>
        /// Constructor for this view.
        /// </summary>
        public StickyHeaderRootView()
        {
            // Scroller and ScrollerStack expose the base class's scroller and stack, and both get
            // the top-bar background.
            Scroller = this.ScrollerBase;
            Scroller.BackgroundColor = Colors.TopBarsBackgroundColor();
            ScrollerStack = ScrollerStackBase;
            ScrollerStackBase.BackgroundColor = Colors.TopBarsBackgroundColor();

            // The controls go into _mainLayout rather than straight into the stack, so
            // LayoutChildren can place each one with an explicit rectangle.
            _mainLayout = new SimpleAbsolute();
            ScrollerStackBase.Children.Add(_mainLayout);

            _image = new FocalImageButton()
            {
                ScalingMode = ScalingModeKind.Fill,
            };

            _mainLayout.Children.Add(_image);
            // TopSpacing receives GetTopSpacing as a delegate rather than a number, so the title
            // bar reads the spacing when it needs it.
            _titleBar = new ProductTitleBar(true)
            {
                BackgroundColor = Colors.TopBarsBackgroundColor(),
                TopSpacing = GetTopSpacing
            };
            _mainLayout.Children.Add(_titleBar);

            _description = new ExtendedLabel()
            {
                FontStyle = FontStyleProvider.FSStandard,
            };
            _mainLayout.Children.Add(_description);

            // The button's Command is attached later in OnBindingContextChanged, and only in
            // placeholder mode.
            _goToMyProfileButton = new TileButton2
            {
                Text = "GoToMyProfile_Button_Text".Localize(),
                Kind = TileButton2.TileButtonStyle.Engage,
                AutomationId = "StickyHeader_GoToMyProfile_Btn",
                WrapText = false
            };
            _mainLayout.Children.Add(_goToMyProfileButton);
        }

        /// <summary>
        /// Gets the vertical spacing between the top of the screen and the top-edge of the title
        /// </summary>
        /// <remarks>
        /// Necessary to maintain consistent spacing after the display changes from Portrait to Landscape
        /// </remarks>
        /// <returns></returns>
        private double GetTopSpacing()
        {
            // The value is the fixed content margin and does not depend on orientation.
            return AppConstants.ContentMargin;
        }

        /// <summary>
        /// Image source for the right side image.
        /// </summary>
        public string ImagePath
        {
            get => _image.ImagePath;
            set
            {
                // Work happens only for a new path, and the focal point is set before the path so
                // both match when the new source is applied.
                if (_image.ImagePath != value)
                {
                    _image.FocalPoint = AppConstants.GetFocalPoint(value);
                    _image.ImagePath = value;
                    // The automation id is derived once, as this view's AutomationId plus
                    // "_image". Later path changes keep that first id.
                    if (_image.AutomationId == null)
                        _image.AutomationId = AutomationId + "_image";
                }
            }
        }

        /// <summary>
        /// Title for the product, used in the title-bar control.
        /// </summary>
        public string Title
        {
            get => _titleBar.Title;
            set => _titleBar.Title = value;
        }

        /// <summary>
        /// Sub-Title for the product, used in the title-bar control.
        /// </summary>
        public string Subtitle
        {
            get => _titleBar.Subtitle;
            set => _titleBar.Subtitle = value;
        }

        /// <summary>
        /// Description text for the product. Used when there is no variants with the product.
        /// </summary>
        public string Description
        {
            get => _description.Text;
            set => _description.Text = value;
        }

        /// <summary>
        /// Enables to show MyProfile placeholder
        /// </summary>
        public bool ShowMyProfilePlaceholder
        {
            // Besides toggling visibility, the setter stores the flag for LayoutChildren. The
            // description label stays visible in both modes.
            set
            {
                _showMyProfilePlaceholder = value;
                _goToMyProfileButton.IsVisible = value;
                _titleBar.IsVisible = !value;
                _image.IsVisible = !value;
            }
        }

        /// <summary>
        /// The scroller instance for the view.
        /// </summary>
        public ScrollView Scroller { get; }

        /// <summary>
        /// The stack where content is added.
        /// </summary>
        public BasicDynamicLayout ScrollerStack { get; set; }

        /// <summary>
        /// Refreshes the view. Nothing needs to be refreshed here.
        /// </summary>
        public void RefreshView()
        {
        }

        /// <summary>
        /// The binding context for this control
        /// </summary>
        protected override async void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // A null context or one of any other type leaves the controls as they are.
            if (!(BindingContext is StickyHeaderRootViewModel context))
                return;

            // Because the method is async void, the caller continues immediately. The property
            // copies below run only after OnNavigatedTo completes.
            if (context.IsInitialized == false)
            {
                await context.OnNavigatedTo(true);
            }

            // AutomationId is set before ImagePath further down, so the image's derived id uses
            // the view model's ViewAutomationId.
            AutomationId = context.ViewAutomationId;

            ShowMyProfilePlaceholder = context.ShowMyProfilePlaceholder;

            if (context.ShowMyProfilePlaceholder)
            {
                // In placeholder mode the description is fixed localized text, and the view
                // model's Title, Subtitle, Description and ImagePath are not applied.
                Description = "IndustryNoResults_DescriptionLabel_Text".Localize();

                // A null command leaves whatever command the button already had.
                if (context.GoToMyProfileCommand != null)
                {
                    _goToMyProfileButton.Command = context.GoToMyProfileCommand;
                }
            }
            else
            {
                Title = context.Title;
                Subtitle = context.Subtitle;
                Description = context.Description;
                ImagePath = context.ImagePath;
            }
            // This applies in both modes, and the gap between title and subtitle becomes twice
            // StandardSpace.
            if (context.SubtitleFont != null)
            {
                _titleBar.SubtitleFontStyle = context.SubtitleFont;
                _titleBar.MarginBetweenTitleAndSubtitle = AppConstants.StandardSpace * 2;
            }
        }

        /// <summary>
        /// Used to layout the different controls.
        /// </summary>
        /// <param name="x">The x position.</param>
        /// <param name="y">The y position.</param>
        /// <param name="width">The the allocated width for the view.</param>
        /// <param name="height">The the allocated height for the view.</param>
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // topSpace is the LayoutHeight of the first stack child when that child is a
            // CustomBoxView. It is 0 when there are no children, the child has another type, or
            // LayoutHeight is null. Everything below is shifted down by this amount.
            var topSpace = ScrollerStack.Children.Any() ? (ScrollerStack.Children[0] as CustomBoxView)?.LayoutHeight ?? 0 : 0;
            var middlePoint = 0.0;

            if (AppConstants.IsSmallScreen)
            {
                if(_showMyProfilePlaceholder)
                {
                    // The description gets the full width minus a content margin on each side and
                    // the safe-area margins. The button is measured at half of the width less one
                    // margin, with unlimited height.
                    var descriptionSize = _description.MeasureText(width - AppConstants.ContentMargin * 2 - SafeArea.HorizontalMargins, height);
                    var goToMyProfileButtonSize = _goToMyProfileButton.Measure((width - AppConstants.ContentMargin) / 2, double.PositiveInfinity).Request;

                    _mainLayout.Layout(new Rectangle(0, topSpace, width, height - topSpace));

                    // This centres the description-plus-button block vertically below topSpace.
                    // For example, height 600, topSpace 100, an 80-high description, StandardSpace
                    // taken as 10 and a 50-high button give (600-100-80-10-50)/2 = 180.
                    middlePoint = (height - topSpace - descriptionSize.Height - AppConstants.StandardSpace - goToMyProfileButtonSize.Height) / 2;
                    _description.Layout(new Rectangle(new Point((width - descriptionSize.Width) / 2, middlePoint), descriptionSize));

                    // The button sits one StandardSpace below the description and is centred
                    // horizontally.
                    middlePoint += AppConstants.StandardSpace + descriptionSize.Height;
                    _goToMyProfileButton.Layout(new Rectangle((width - goToMyProfileButtonSize.Width)/2, middlePoint, goToMyProfileButtonSize.Width, goToMyProfileButtonSize.Height));

                    // middlePoint is reused here as the content height that sizes ScrollerStack
                    // below.
                    middlePoint = height - topSpace;
                    // Unused controls are laid out as zero-size rectangles at (-1,-1), so they
                    // take no space.
                    _image.Layout(new Rectangle(-1, -1, 0, 0));
                    _titleBar.Layout(new Rectangle(-1, -1, 0, 0));
                }
                else
                {
                    // The image takes 40% of the height, with the title bar and then the
                    // description stacked under it. For height 500 the image is 200 high and the
                    // title bar starts at y 200. The main layout adds one ContentMargin below the
                    // description.
                    var titleBarSize = _titleBar.Measure(width, height, SafeArea).Request;
                    var descriptionSize = _description.MeasureText(width - AppConstants.ContentMargin * 2 - SafeArea.HorizontalMargins, height);
                    var imageHeight = height * 0.4;
                    _mainLayout.Layout(new Rectangle(0, topSpace, width, imageHeight + titleBarSize.Height + descriptionSize.Height + AppConstants.ContentMargin));
                    _image.Layout(new Rectangle(0, 0, width, imageHeight));

                    middlePoint = imageHeight;
                    _titleBar.Layout(new Rectangle(new Point(0, middlePoint), titleBarSize));

                    middlePoint += titleBarSize.Height;
                    _description.Layout(new Rectangle(new Point(AppConstants.ContentMargin + SafeArea.Left, middlePoint), descriptionSize));

                    // middlePoint ends at the bottom of the description and drives the stack
                    // height.
                    middlePoint += descriptionSize.Height;

                    _goToMyProfileButton.Layout(new Rectangle(-1, -1, 0, 0));
                }

                // The stack is at least the view height plus topSpace, so taller content scrolls
                // while the scroller itself stays the view's size.
                ScrollerStack.Layout(new Rectangle(0, 0, width, Math.Max(middlePoint, height) + topSpace));
                ScrollerBase.Layout(new Rectangle(0, 0, width, height));
            }
            else
            {
                double mainLayoutHeight;
                if (_showMyProfilePlaceholder)
                {
                    var descriptionSize = _description.MeasureText(width - AppConstants.ContentMargin * 2 - SafeArea.HorizontalMargins, height);
                    var goToMyProfileButtonSize = _goToMyProfileButton.Measure((width - AppConstants.ContentMargin) / 2, double.PositiveInfinity).Request;

                    _mainLayout.Layout(new Rectangle(0, topSpace, width, height - topSpace));

                    middlePoint = (height - topSpace - descriptionSize.Height - AppConstants.StandardSpace - goToMyProfileButtonSize.Height) / 2;
                    _description.Layout(new Rectangle(new Point((width - descriptionSize.Width) / 2, middlePoint), descriptionSize));

                    middlePoint += AppConstants.StandardSpace + descriptionSize.Height;
                    _goToMyProfileButton.Layout(new Rectangle((width - goToMyProfileButtonSize.Width) / 2, middlePoint, goToMyProfileButtonSize.Width, goToMyProfileButtonSize.Height));

                    mainLayoutHeight = height - topSpace;
                    _image.Layout(new Rectangle(-1, -1, 0, 0));
                    _titleBar.Layout(new Rectangle(-1, -1, 0, 0));
                }
                else
                {
                    // The text column gets what remains after 64% of the width, rounded, less the
                    // safe-area margins. For width 1000 with no margins, halfWidth is 640 and the
                    // title bar is measured 360 wide.
                    var halfWidth = Math.Round(0.64 * width) - SafeArea.HorizontalMargins;
                    var titleBarSize = _titleBar.Measure(width - halfWidth, height, SafeArea).Request;
                    var descriptionSize = _description.Measure(width - halfWidth - AppConstants.ContentMargin * 2, height).Request;

                    // This centres the title and description block below topSpace, but never
                    // closer to the top than ContentMargin.
                    middlePoint = (height - topSpace - (titleBarSize.Height + descriptionSize.Height)) / 2;
                    if (middlePoint < AppConstants.ContentMargin)
                    {
                        middlePoint = AppConstants.ContentMargin;
                    }

                    // The main layout grows to fit the text plus topSpace and a bottom margin, and
                    // it is never shorter than the view.
                    mainLayoutHeight = middlePoint + topSpace + titleBarSize.Height + descriptionSize.Height + AppConstants.ContentMargin;
                    if (mainLayoutHeight < height)
                        mainLayoutHeight = height;

                    _mainLayout.Layout(new Rectangle(0, topSpace, width, mainLayoutHeight));

                    // The title bar's rectangle also covers the description plus two margins, so
                    // its background lies behind the description, which was added to _mainLayout
                    // later.
                    _titleBar.Layout(new Rectangle(new Point(0, middlePoint), new Size(titleBarSize.Width, titleBarSize.Height + descriptionSize.Height + 2 * AppConstants.ContentMargin)));

                    middlePoint += titleBarSize.Height;
                    _description.Layout(new Rectangle(new Point(AppConstants.ContentMargin + SafeArea.Left, middlePoint), descriptionSize));

                    Rectangle imageLayout;
                    // The image fills the whole main layout behind the text column, having been
                    // added to _mainLayout first.
                    imageLayout = new Rectangle(0, 0, width, mainLayoutHeight);

                    _image.Layout(imageLayout);
                    _goToMyProfileButton.Layout(new Rectangle(-1, -1, 0, 0));
                }

                ScrollerStack.Layout(new Rectangle(0, 0, width, mainLayoutHeight + topSpace));
                // Unlike the small-screen branch, the scroller here is taller than the view by
                // topSpace.
                ScrollerBase.Layout(new Rectangle(0, 0, width, height + topSpace));
            }
        }
    }
}

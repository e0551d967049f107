/*
 * Shows a title bar and a stack of buttons for the entries of `WebinarsAndCaseStudyViewModel`,
 * inside the base scroller. The button stack's side margins depend on the small-screen flag and
 * the safe-area insets. They are recomputed on resize whenever either one changes. Binding copies
 * the view model's entries into button items and routes selection to the view model's
 * `ShowCommand`.
 */
using VelbeVik.Services.Utilities;
namespace VelbeVik.SubViews.WebinarsAndCaseStudy
{
    using System.Linq;
    using VelbeVik.Base.GenericView;
    using VelbeVik.Controls.WebinarsAndCaseStudy;
    using VelbeVik.Services.Language;
    using SubViews.Products;
    using Utilities;
    using Xamarin.Forms;

    public class WebinarsAndCaseStudyView : BindableContextBase<WebinarsAndCaseStudyViewModel>
    {
        private ButtonStack<WebinarsAndCaseStudyButton> _buttonStack;
        /// <summary>
        /// Cached copy of `AppConstants.IsSmallScreen`, read by the title bar's margin lambda and
        /// compared on every resize.
        /// </summary>
        private bool _isSmallScreen;
        private ProductTitleBar _titleBar;
        private SafeArea _lastSafeArea = SafeArea.Empty;

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // `_lastSafeArea` updates only once the stack exists, so a change seen before
            // `AddContent` is still applied on a later resize.
            if (_isSmallScreen != AppConstants.IsSmallScreen || !AppConstants.Compare(_lastSafeArea, SafeArea))
            {
                if (_buttonStack != null)
                {
                    UpdateButtonStack();
                    _lastSafeArea = SafeArea;
                }
            }
        }

        private void UpdateButtonStack()
        {
            // Marking the scroller dirty makes the new margin take effect; refreshing
            // `_isSmallScreen` also changes the title bar's margin the next time its lambda is
            // read.
            _buttonStack.Margin = ComputeButtonStackMargin();
            ScrollerStackBase.MakeDirty();
            _isSmallScreen = AppConstants.IsSmallScreen;
        }

        private Thickness ComputeButtonStackMargin()
        {
            // Sides use `StandardSpace` on small screens, else `ContentMargin`, plus the insets.
            // For example, `ContentMargin` 16 with a left inset of 44 gives a left margin of 60.
            var smallBoth = AppConstants.IsSmallScreen ? AppConstants.StandardSpace : AppConstants.ContentMargin;
            return new Thickness(smallBoth + SafeArea.Left, AppConstants.ContentMargin, smallBoth + SafeArea.Right, AppConstants.ContentMargin);
        }

        protected override void AddContent()
        {
            _isSmallScreen = AppConstants.IsSmallScreen;

            _titleBar = new ProductTitleBar(true)
            {
                Text = "WebinarCaseStudy_Title".Localize(),
                Subtitle = "WebinarCaseStudy_Description".Localize(),
                TopSpacing = () => 2 * AppConstants.StandardSpace,
                SubtitleFontStyle = FontStyleProvider.FSLarger,
                Margin = () => _isSmallScreen ? AppConstants.StandardSpace : AppConstants.ContentMargin
            };
            ScrollerStackBase.Children.Add(_titleBar);

            _buttonStack = new ButtonStack<WebinarsAndCaseStudyButton>
            {
                Margin = ComputeButtonStackMargin()
            };

            // Sets the same margin again, marks the scroller and syncs the cached flag.
            UpdateButtonStack();
            ScrollerStackBase.Children.Add(_buttonStack);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (!(BindingContext is WebinarsAndCaseStudyViewModel context))
            {
                return;
            }

            // The command is read at binding time; `?.` skips execution when it is null.
            var action = context.ShowCommand;

            _buttonStack.SelectedCommand = new Services.Utilities.DelegateCommand<WebinarsAndCaseStudyButtonStackItem>(item =>
            {
                action?.Execute(item);
            });

            // `ToList` takes a snapshot, so entries added to `Items` later do not appear until the
            // next binding.
            _buttonStack.BindingContext = context.Items.Select(subItem => new WebinarsAndCaseStudyButtonStackItem()
            {
                Title = subItem.Title,
                ContentLink = subItem.ContentLink,
                ContentKey = subItem.ContentKey,
                ContentItem = subItem.ContentItem,
            }).ToList();

            ScrollerStackBase.MakeDirty();
        }
    }
}

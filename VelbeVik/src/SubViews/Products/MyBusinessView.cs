/*
 * Builds the screen that lists business entries as buttons under a localized title bar and
 * forwards button taps to the bound view model. AddContent places a title bar and a ButtonStack in
 * ScrollerStackBase. OnBindingContextChanged turns the view model's Element.SubItems into button
 * items and routes a selected item to ShowBusinessCommand. OnSizeAllocated recomputes the stack's
 * margin whenever the small-screen flag or the safe area changes, so the buttons stay clear of the
 * device insets.
 */
using System.Collections.Generic;
using System.Linq;
using VelbeVik.Base.GenericView;
using VelbeVik.Controls.Buttons;
using VelbeVik.Navigator;
using VelbeVik.Services.Language;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Utilities;
using VelbeVik.Utilities;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Products
{
    public class MyBusinessView : BindableContextBase<MyBusinessViewModel>
    {
        /// <summary>
        /// Starts as SafeArea.Empty, so the first allocation whose safe area Compare treats as
        /// different from an empty one updates the margin.
        /// </summary>
        private SafeArea _lastSafeArea = SafeArea.Empty;
        private ButtonStack<MyBusinessButton> _buttonStack;
        private ProductTitleBar _titleBar;
        private bool _wasSmall;

        public override IEnumerable<string> Path => new[] { "MyBusiness_Title".Localize() };

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // The margin is rebuilt only when the small-screen flag has changed since the last
            // update or the safe area differs from the one last applied; other resizes leave it
            // alone.
            if (_wasSmall != AppConstants.IsSmallScreen || !AppConstants.Compare(_lastSafeArea, SafeArea))
            {
                if (_buttonStack != null)
                {
                    UpdateButtonStack();
                    // This is recorded only once the stack exists, so a change seen before
                    // AddContent runs is picked up again on a later allocation.
                    _lastSafeArea = SafeArea;
                }
            }
        }

        /// <summary>
        /// Applies the safe-area-aware margin, marks the scroller dirty and stores the small-screen
        /// flag that OnSizeAllocated compares against next time.
        /// </summary>
        private void UpdateButtonStack()
        {
            _buttonStack.Margin = ComputeButtonStackMargin();
            ScrollerStackBase.MakeDirty();
            _wasSmall = AppConstants.IsSmallScreen;
        }

        /// <summary>
        /// Only the sides add the safe-area insets. For example, ContentMargin 16 and SafeArea.Left
        /// 44 give a left margin of 60, while top and bottom stay 16.
        /// </summary>
        private Thickness ComputeButtonStackMargin() => new Thickness(
            AppConstants.ContentMargin + SafeArea.Left,
            AppConstants.ContentMargin,
            AppConstants.ContentMargin + SafeArea.Right,
            AppConstants.ContentMargin);

        protected override void AddContent()
        {
            _wasSmall = AppConstants.IsSmallScreen;

            _titleBar = new ProductTitleBar(true)
            {
                Text = "MyBusiness_Title".Localize(),
                Subtitle = "MyBusiness_Text".Localize(),
                TopSpacing = () => AppConstants.ContentMargin,
                SubtitleFontStyle = FontStyleProvider.FSLarger
            };
            ScrollerStackBase.Children.Add(_titleBar);

            _buttonStack = new ButtonStack<MyBusinessButton>()
            {
                Margin = ComputeButtonStackMargin(),
                TranslationKey = "MyBusiness_ItemsStack",
            };
            UpdateButtonStack();
            ScrollerStackBase.Children.Add(_buttonStack);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Any other binding context returns here and keeps the previous command and items. For
            // a MyBusinessViewModel, AddContent must already have run, because _buttonStack is
            // used without a null check.
            if (!(BindingContext is MyBusinessViewModel vm)) return;

            var command = vm.ShowBusinessCommand;
            // The command is read once, at binding time. The null-conditional call makes a tap do
            // nothing if the view model exposes no command.
            _buttonStack.SelectedCommand = new DelegateCommand<MyBusinessButtonStackItem>(item => command?.Execute(item));

            // Each sub-item is copied into a new button item that carries its title, link, key and
            // content item. If Element is null, the stack's binding context becomes null.
            _buttonStack.BindingContext = vm.Element?.SubItems.Select(subItem => new MyBusinessButtonStackItem
            {
                Title = subItem.Title,
                ContentLink = subItem.ContentLink,
                ContentKey = subItem.ContentKey,
                ContentItem = subItem.ContentItem
            }).ToList();

            ScrollerStackBase.MakeDirty();
        }
    }
}

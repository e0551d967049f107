/*
 * Overlay that slides a filter side panel in from the right edge over a dimming background and
 * slides it out again. Taps on the background go through TapCommand and toggle the panel, while
 * ShowMenu and HideMenu animate the panel's bounds and the background's opacity together.
 * OnSizeAllocated sets the panel's width. LayoutChildren places the panel either on screen or just
 * past the right edge according to _menuVisible, and it skips layout while a tap-driven animation
 * runs.
 */
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Services.Utilities;
using VelbeVik.SubViews.DocumentationSection;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace VelbeVik.Controls.DocumentationSection
{
    public class DocumentationSideList : SimpleAbsolute
    {
        /// <summary>
        /// Black layer across the whole control; it is faded to 0.15 opacity while the panel is
        /// open and hidden when the panel is closed.
        /// </summary>
        private readonly SimpleAbsolute _background;
        private const int AnimationLength = 300;
        private readonly Easing _easingFunction;
        private readonly object _lockObject;
        private readonly DocumentationSideListContent _sideListContent;
        private int _defaultSideListWidth;
        /// <summary>
        /// True while TappedCallback's animation runs, so that LayoutChildren does not snap the
        /// panel to its resting bounds in the middle of the animation.
        /// </summary>
        private bool _layoutIsBusy;
        private bool _menuVisible;
        private SafeArea _safeArea;

        public DocumentationSideList()
        {
            _safeArea = SafeArea.Empty;
            _easingFunction = Easing.CubicInOut;
            _lockObject = new object();

            BackgroundColor = Color.Transparent;
            // The closed overlay lets input through to whatever lies beneath it; it is made
            // hit-testable only while the panel is shown.
            InputTransparent = true;

            TapCommand = new DelegateCommand(TappedCallback);

            _background = new SimpleAbsolute
            {
                BackgroundColor = Colors.Black,
                Opacity = 0,
                IsVisible = false,
                GestureRecognizers =
                {
                    new TapGestureRecognizer
                    {
                        Command = TapCommand
                    }
                }
            };

            Children.Add(_background);

            _sideListContent = new DocumentationSideListContent
            {
                IsVisible = false
            };

            Children.Add(_sideListContent);
        }

        public DelegateCommand TapCommand { get; set; }

        public DelegateCommand ShowSelectedFiltersCommand
        {
            set
            {
                // Wraps the given command so that running it from the panel's show-selected button
                // also closes the panel.
                _sideListContent.ShowSelectedFiltersCommand = new DelegateCommand(async () =>
                {
                    value.Execute(null);
                    InputTransparent = true;
                    await HideMenu(CancellationToken.None);
                });
            }
        }

        public SafeArea SafeArea
        {
            get => _safeArea;
            set
            {
                // Layout is invalidated only when the value actually changes, so repeated equal
                // assignments cause no relayout.
                if (_safeArea == null || !AppConstants.Compare(_safeArea, value))
                {
                    _safeArea = value;
                    InvalidateLayout();
                }
            }
        }

        private async void TappedCallback()
        {
            // Marks layout as busy for the whole toggle, so size changes during the animation do
            // not reposition the panel.
            lock (_lockObject)
            {
                _layoutIsBusy = true;
            }

            // Each tap flips the panel: a tap while it is open hides it and makes the overlay
            // input-transparent again.
            if (_menuVisible)
            {
                InputTransparent = true;

                await HideMenu(CancellationToken.None);
            }
            else
            {
                InputTransparent = false;

                await ShowMenu(CancellationToken.None);
            }

            lock (_lockObject)
            {
                _layoutIsBusy = false;
            }
        }

        /// <summary>
        /// Sets the Menu to a certain position with the resting position at the right side of the screen.
        /// This method is not blocking.
        /// </summary>
        /// <param name="ct">The Cancellation Token that is used for the animations.</param>
        public async Task ShowMenu(CancellationToken ct)
        {
            // A call while the panel is already open does nothing, so overlapping calls do not
            // restart the animation.
            if (_menuVisible)
            {
                return;
            }

            _menuVisible = true;

            _sideListContent.IsVisible = true;
            _background.IsVisible = true;

            // Target bounds: right-aligned and full height, widened by the left safe-area inset,
            // which the content subtracts again in its own layout.
            var taskSlideMenu = LayoutHelper.LayoutTo(_sideListContent,
                new Rectangle(Width - _defaultSideListWidth - SafeArea.Left, 0, _defaultSideListWidth + SafeArea.Left, Height),
                AnimationLength,
                _easingFunction, ct);

            var taskFadeBackground = _background.FadeTo(0.15, AnimationLength, _easingFunction);

            await Task.WhenAll(taskSlideMenu, taskFadeBackground);
        }

        /// <summary>
        /// Gives the menu an invisible resting position (x - position of menu width). This means the menu will be off
        /// screen if the background is not visible and will be covered by the transparent background if it's visible.
        /// This method is not blocking.
        /// </summary>
        /// <param name="ct">The Cancellation Token that is used for the animations.</param>
        public async Task HideMenu(CancellationToken ct)
        {
            if (!_menuVisible)
            {
                return;
            }

            _menuVisible = false;

            // Slides the panel so it starts just beyond the right edge, past the shadow width, and
            // keeps its size.
            var taskSlideMenu = LayoutHelper.LayoutTo(_sideListContent,
                new Rectangle(Width + AppConstants.ShadowSize, 0, _defaultSideListWidth + SafeArea.Left, Height),
                AnimationLength,
                _easingFunction,
                ct);

            var taskFadeBackground = _background.FadeTo(0, AnimationLength, _easingFunction);

            await Task.WhenAll(taskSlideMenu, taskFadeBackground);

            // Both layers are hidden only after the animations finish, so the slide-out stays
            // visible while it runs.
            _background.IsVisible = false;
            _sideListContent.IsVisible = false;
        }

        public CategoryFilterSection GetCategoryFilterSection()
        {
            return _sideListContent.CategoryFilterSection;
        }

        public ExtensionFilterSection GetExtensionFilterSection()
        {
            return _sideListContent.ExtensionFilterSection;
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // Layout is skipped entirely while a tap-driven animation runs, which leaves the
            // animated bounds untouched.
            if (_layoutIsBusy)
            {
                return;
            }

            _background.Layout(new Rectangle(0, 0, width, height));

            // Passes the safe area down before layout so the content can inset its children.
            _sideListContent.SafeArea = SafeArea;

            _sideListContent.Layout(!_menuVisible
                ? new Rectangle(width + AppConstants.ShadowSize, 0, _defaultSideListWidth + SafeArea.Left, height)
                : new Rectangle(width - _defaultSideListWidth - SafeArea.Left, 0, _defaultSideListWidth + SafeArea.Left, height));
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            int calculatedWidth;

            calculatedWidth = (int)Math.Round(0.7 * width);

            // Example: a width of 500 gives 350, and a width of 800 gives 560, which is capped to
            // 400.
            _defaultSideListWidth = calculatedWidth > 400 ? 400 : calculatedWidth;
            base.OnSizeAllocated(width, height);
        }
    }
}

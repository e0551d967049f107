/*
 * Product page header that shows a title bar with up to two action buttons and lays them out
 * differently on small and large screens. When the binding context changes, it copies the
 * element's title and subtitle. It creates the show-more button once, unless the product is in
 * sales, and follows the view model's EFinderVisibilityChanged event to add or drop the EFinder
 * button. OnGoodLayout measures the show-more button first and gives the title bar the section
 * width that remains. It then stacks the buttons under the title on small screens, or places them
 * in one row from the right edge otherwise.
 */
using System;
using Xamarin.Forms;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.Buttons;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Resources;
using VelbeVik.Services.Language;
using VelbeVik.Services.Utilities;
using VelbeVik.SubViews.Products;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Image;
using VelbeVik.Utilities.Layout;

namespace VelbeVik.Controls.Headers
{
    public class BaseProductHeader : ReusableTileButton
    {
        /// <summary>
        /// Added as the first child in the constructor and readable by subclasses; OnGoodLayout
        /// measures it against SectionWidth less the show-more button's width.
        /// </summary>
        protected readonly ProductTitleBar TitleBar;

        /// <summary>
        /// Created at most once, in OnBindingContextChanged, and kept for later contexts; it stays
        /// null while every context seen so far has IsInSales set, so layout code reaches it with
        /// null-safe access.
        /// </summary>
        private ProductHeaderButton _showMoreButton;
        private TileButton2 _goToEFinderButton;
        /// <summary>
        /// Set in every OnGoodLayout pass and Size.Zero when there is no show-more button, so title
        /// width and button positions need no null checks.
        /// </summary>
        private Size _showMoreButtonSize;
        /// <summary>
        /// Last width passed to OnSizeAllocated; it is 0 until the first allocation, so that first
        /// allocation never calls MakeDirty.
        /// </summary>
        private double _previousWidth;
        /// <summary>
        /// The view model whose EFinderVisibilityChanged event is currently handled, kept so the
        /// handler can be detached when the context changes.
        /// </summary>
        private BaseProductViewModel _eFinderContext;

        public BaseProductHeader()
        {
            BackgroundColor = Colors.BackgroundColor();

            TitleBar = new ProductTitleBar(true);
            Children.Add(TitleBar);

            ShowContextMenuDelegateCommand = new DelegateCommand(ShowMoreContextMenuAction);
        }

        private DelegateCommand ShowContextMenuDelegateCommand { get; }

        /// <summary>
        /// Computed by OnGoodLayout, so subclasses see a value only after a layout pass;
        /// SectionMargin is always AppConstants.ContentMargin.
        /// </summary>
        protected double SectionWidth { get; private set; }

        protected double SectionMargin { get; private set; }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Detaching first means a header given a new product no longer reacts to the old view
            // model's EFinder events.
            if (_eFinderContext != null)
            {
                _eFinderContext.EFinderVisibilityChanged -= ContextOnEFinderVisibilityChanged;
                _eFinderContext = null;
            }

            if (!(BindingContext is BaseProductViewModel context))
            {
                return;
            }

            var element = context.Element;
            TitleBar.Title = element.Title;
            TitleBar.Subtitle = element.SubTitle;

            // The button is never removed here, so once created it stays even if a later context
            // has IsInSales set.
            if (_showMoreButton == null && !context.IsInSales)
            {
                _showMoreButton = new ProductHeaderButton
                {
                    AutomationId = "ProductHeader_ShowMoreButton",
                    TranslationKey = AppResources.Show_More,
                    IconSource = SvgImageProvider.ShowMoreContextMenuIcon,
                    Command = ShowContextMenuDelegateCommand
                };
                Children.Add(_showMoreButton);
            }

            // Subscribes to the current context only; the previous context is unsubscribed above.
            context.EFinderVisibilityChanged += ContextOnEFinderVisibilityChanged;
            _eFinderContext = context;
        }

        /// <summary>
        /// e is the new visibility; the existing button goes in both cases, and a new one takes its
        /// command from the current binding context's GoToEFinderCommand.
        /// </summary>
        private void ContextOnEFinderVisibilityChanged(object sender, bool e)
        {
            if (_goToEFinderButton != null)
            {
                Children.Remove(_goToEFinderButton);
                _goToEFinderButton = null;
            }

            if (!e)
                return;

            if (BindingContext is BaseProductViewModel context)
            {
                // Each visible=true event replaces the button, and a false event removes it.
                _goToEFinderButton = new ProductHeaderButton
                {
                    AutomationId = "ProductHeader_GoToEfinderButton",
                    TranslationKey = AppResources.EFinder_ProductHeaderButton.Localize(),
                    IconSource = SvgImageProvider.UILocation,
                    Command = context.GoToEFinderCommand
                };
                Children.Add(_goToEFinderButton);
            }
        }

        /// <summary>
        /// A width change of more than 1 unit after a first positive width calls MakeDirty; e.g.
        /// 400 to 400.5 does not, 400 to 600 does.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            if (_previousWidth > 0 && Math.Abs(_previousWidth - width) > 1)
            {
                MakeDirty();
            }

            _previousWidth = width;

            // Every allocation, even at an unchanged width, hides an open show-more menu by
            // clearing IsShowMoreContextMenuVisible.
            CloseShowMoreMenuContext();

            base.OnSizeAllocated(width, height);
        }

        /// <summary>
        /// Passes the show-more button itself as the parameter of the view model's
        /// ShowMoreContextMenuCommand; does nothing without a BaseProductViewModel context.
        /// </summary>
        private void ShowMoreContextMenuAction()
        {
            if (!(BindingContext is BaseProductViewModel context))
            {
                return;
            }

            context.ShowMoreContextMenuCommand.Execute(_showMoreButton);
        }

        private void CloseShowMoreMenuContext()
        {
            if (BindingContext is BaseProductViewModel context && context.IsShowMoreContextMenuVisible)
            {
                context.IsShowMoreContextMenuVisible = false;
            }
        }

        protected override Size OnGoodLayout(
            double width,
            double height,
            bool shouldLayout,
            MeasureConstraint measureConstraint)
        {
            var horizontalMargin = SafeArea.Left;
            var horizontalRightMargin = SafeArea.Right;

            SectionMargin = AppConstants.ContentMargin;
            // Small screens use the full width; otherwise the section is two thirds of it minus
            // ContentMargin, and both drop the left and right safe areas. With width 900,
            // ContentMargin 20 and no safe area: round(600 - 20) = 580, leaving availableWidth 900
            // - 580 - 40 = 280.
            SectionWidth = (AppConstants.IsSmallScreen
                                ? width
                                : Math.Round(width * 2 / 3 - AppConstants.ContentMargin)) - horizontalMargin -
                           horizontalRightMargin;

            // On small screens the buttons share the section width less both margins; on larger
            // screens they get the column to the right of the section.
            var availableWidth = AppConstants.IsSmallScreen
                ? SectionWidth - 2 * AppConstants.ContentMargin
                : width - SectionWidth - 2 * AppConstants.ContentMargin;

            _showMoreButtonSize = _showMoreButton?.GoodMeasure(
                                      availableWidth,
                                      height,
                                      MeasureConstraint.WidthAndHeightUpTo
                                  )
                                  ?? Size.Zero;

            var titleSize = TitleBar.Measure(
                SectionWidth - _showMoreButtonSize.Width,
                height,
                MeasureFlags.None
            ).Request;
            // Small screens start the title 3 standard spaces down; initialY keeps that start for
            // the final height check.
            var y = AppConstants.IsSmallScreen ? 3 * AppConstants.StandardSpace : 0d;

            var initialY = y;
            if (shouldLayout)
            {
                TitleBar.Layout(GetBounds(horizontalMargin, y, titleSize.Width, titleSize.Height));
            }

            // Buttons align to the title bar's TitlePosition rather than its top.
            y += TitleBar.TitlePosition;
            
            // Right edge for the buttons, inside both safe areas and one content margin; buttons
            // are placed leftward from it.
            var x = width - horizontalMargin - horizontalRightMargin - AppConstants.ContentMargin;
            if (AppConstants.IsSmallScreen)
            {
                // Small screen: the EFinder button sits right-aligned first and the show-more
                // button below it, each followed by a standard space.
                if (_goToEFinderButton != null)
                {
                    var buttonSize = _goToEFinderButton.GoodMeasure(
                        availableWidth,
                        height,
                        MeasureConstraint.WidthAndHeightUpTo
                    );
                    if (shouldLayout)
                    {
                        _goToEFinderButton.Layout(GetBounds(x - buttonSize.Width, y, buttonSize.Width, buttonSize.Height));
                    }

                    y += buttonSize.Height + AppConstants.StandardSpace;
                }
                if (shouldLayout)
                {
                    _showMoreButton?.Layout(GetBounds(x - _showMoreButtonSize.Width, y, _showMoreButtonSize.Width,
                        _showMoreButtonSize.Height));
                }

                y += _showMoreButtonSize.Height + AppConstants.StandardSpace;
            }
            else
            {
                // Large screen: show-more is rightmost, the EFinder button goes left of it with a
                // standard-space gap, and the row is as tall as the taller button.
                var height2 = _showMoreButtonSize.Height;
                x -= _showMoreButtonSize.Width;
                if (shouldLayout)
                {
                    _showMoreButton?.Layout(GetBounds(x, y, _showMoreButtonSize.Width, _showMoreButtonSize.Height));
                }

                if (_goToEFinderButton != null)
                {
                    var buttonSize = _goToEFinderButton.GoodMeasure(
                        availableWidth,
                        height,
                        MeasureConstraint.WidthAndHeightUpTo
                    );
                    x -= buttonSize.Width + AppConstants.StandardSpace;
                    if (shouldLayout)
                    {
                        _goToEFinderButton.Layout(GetBounds(x, y, buttonSize.Width, buttonSize.Height));
                    }

                    height2 = Math.Max(_showMoreButtonSize.Height, buttonSize.Height);
                }

                y += height2 + AppConstants.StandardSpace;
            }
            
            // The header is at least as tall as the title bar even when the buttons end higher,
            // and the height is rounded to a whole unit.
            y = Math.Max(initialY + titleSize.Height, y);
            return new Size(width, Math.Round(y));
        }
    }
}

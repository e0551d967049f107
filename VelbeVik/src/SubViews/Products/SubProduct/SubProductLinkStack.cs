/*
 * Vertical stack of sub-product link buttons bound to a SubProductLinkingViewModel, with three
 * display modes. While loading it shows a running activity indicator under the buttons, once
 * loaded it shows the link buttons followed by a shared view-all button, and otherwise it shows
 * one info message in place of everything else. StartLoading, EndLoading and DisplayInfo switch
 * between these modes, and UpdateButtons rebuilds the buttons from SubProductLinkItems.
 */
using System.Linq;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Image;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Products.SubProduct
{
    public class SubProductLinkStack : ButtonStack<SubProductLinkButton>
    {
        #region Fields

        /// <summary>
        /// Created once and appended after the link buttons on every rebuild; its binding context
        /// receives the view model's filter command.
        /// </summary>
        private readonly SubProductLinkTextButton _viewAllButton;
        private readonly ActivityIndicator _activityIndicator;
        private readonly SubProductMessageButton _noSubProductsButton;

        #endregion

        #region Ctor

        public SubProductLinkStack()
        {
            AutomationId = "ProductLinkStack";

            _viewAllButton = new SubProductLinkTextButton();

            // Always a child, but OnGoodLayout gives it bounds under the buttons only while it is
            // visible.
            _activityIndicator = new ActivityIndicator
            {
                IsRunning = false,
                Margin = new Thickness(AppConstants.ContentMargin, AppConstants.StandardSpace, AppConstants.ContentMargin, AppConstants.StandardSpace),
            };

            Children.Add(_activityIndicator);

            // Hidden until DisplayInfo sets its text; while it is visible, OnGoodLayout lays out
            // only this button.
            _noSubProductsButton = new SubProductMessageButton
            {
                AutomationId = "ViewAllProductsStackButton",
                Icon = SvgImageProvider.InfoIconSource24,
                FontStyle = FontStyleProvider.FSStandard,
                IsVisible = false,
            };

            Children.Add(_noSubProductsButton);
        }

        #endregion

        #region Layout

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            float verticalPadding = AppConstants.StandardSpace;
            double horizontalPadding = AppConstants.ContentMargin;

            // In message mode the base stack layout is skipped, and the height is the message's
            // measured height plus ContentMargin.
            if (_noSubProductsButton.IsVisible)
            {
                var iconHeight = _noSubProductsButton.Icon.ImageSize.Height;

                // Measured across the full width minus the safe-area side margins, then placed at
                // the left margin plus the left safe area.
                var messageSize = _noSubProductsButton.Measure(
                                          width - SafeArea.HorizontalMargins,
                                          iconHeight + 20)
                                      .Request;

                _noSubProductsButton.Layout(new Rectangle(
                    Margin.Left + SafeArea.Left,
                    verticalPadding,
                    messageSize.Width,
                    messageSize.Height));

                return new Size(width, messageSize.Height + horizontalPadding);
            }

            var size = base.OnGoodLayout(width, height, shouldLayout, measureConstraint);

            var y = size.Height;

            if (!_activityIndicator.IsVisible)
            {
                return new Size(size.Width, y);
            }

            // The indicator gets StandardSpace above and below and a fixed height of
            // ContentMargin, and spans the stack width minus the horizontal margins.
            y += verticalPadding;

            double activityIndicatorHeight = AppConstants.ContentMargin;

            _activityIndicator.Layout(new Rectangle(
                Margin.Left + SafeArea.Left,
                y,
                size.Width - Margin.HorizontalThickness,
                activityIndicatorHeight));

            y += activityIndicatorHeight + verticalPadding;

            return new Size(size.Width, y);
        }

        #endregion

        #region Virtual Methods
        public override void UpdateButtons()
        {
            if (!(BindingContext is SubProductLinkingViewModel context))
            {
                return;
            }

            UpdateButtons(context);
        }

        #endregion

        #region Actions and Methods

        /// <summary>
        /// Hides the indicator and the title, resets the stack through Cleanup, then shows message
        /// as the only content.
        /// </summary>
        public void DisplayInfo(string message)
        {
            HideAtivityIdicator();

            Cleanup();

            TitleLabel.IsVisible = false;
            _noSubProductsButton.Text = message;
            _noSubProductsButton.IsVisible = true;

            MakeDirty();
        }

        /// <summary>
        /// Stops the indicator and rebuilds the buttons from the current binding context.
        /// </summary>
        public void EndLoading()
        {
            HideAtivityIdicator();

            UpdateButtons();
        }

        /// <summary>
        /// Resets the stack through Cleanup, which also hides any message and shows the title, then
        /// starts the indicator.
        /// </summary>
        public void StartLoading()
        {
            Cleanup();

            ShowActivityIdicator();
        }

        protected override void Cleanup()
        {
            base.Cleanup();

            TitleLabel.IsVisible = true;
            _noSubProductsButton.IsVisible = false;
        }

        private void ShowActivityIdicator()
        {
            _activityIndicator.IsVisible = true;
            _activityIndicator.IsRunning = true;
        }

        private void HideAtivityIdicator()
        {
            _activityIndicator.IsVisible = false;
            _activityIndicator.IsRunning = false;
        }

        /// <summary>
        /// A null or empty list returns at once and leaves the current content in place. Otherwise
        /// each item becomes a SubProductLinkImageButton that runs ShowSubProductCommad with the
        /// item as parameter, and the view-all button is added last.
        /// </summary>
        private void UpdateButtons(SubProductLinkingViewModel context)
        {
            if (context.SubProductLinkItems?.Any() != true)
            {
                return;
            }

            Cleanup();

            foreach (var item in context.SubProductLinkItems)
            {
                var button = new SubProductLinkImageButton
                {
                    AutomationId = item.Id,
                    CommandParameter = item,
                    Command = context.ShowSubProductCommad,
                    BindingContext = item,
                };

                Buttons.Add(button);
                Children.Add(button);
            }

            // The view-all button takes this command as its Command in its own
            // OnBindingContextChanged.
            _viewAllButton.BindingContext = context.ShowSubProductFilterCommand;

            Buttons.Add(_viewAllButton);
            Children.Add(_viewAllButton);

            MakeDirty();
        }

        #endregion
    }
}

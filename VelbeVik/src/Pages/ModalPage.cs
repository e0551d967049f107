/*
 * Hosts a modal mode page inside a ModalPageFrame, whose RelativeLayout becomes the ContainerStack
 * that current views are placed in. When that container changes size, the current view is resized
 * to fill it. Layout places content below the safe area and a fixed top padding. The back button
 * goes to the current view model's GoBackCommand when it has one.
 */
using VelbeVik.Base.GenericViewModel;
using VelbeVik.Pages.Base;
using VelbeVik.SubViews.Base;
using System;
using Xamarin.Forms;



namespace VelbeVik.Pages
{
    public class ModalPage : ModePage
    {
        #region Properties

        private readonly ModalPageFrame _mainLayout;

        #endregion Properties

        public ModalPage()
        {
            BackgroundColor = Colors.Black;

            _mainLayout = new ModalPageFrame();
            ContainerStack = _mainLayout.ContainerStack;
            ContainerStack.SizeChanged += OnSizeChanged;

            Content = _mainLayout;
        }

        private void OnSizeChanged(object sender, EventArgs e)
        {
            if (CurrentView is null)
                return;

            // Stops a running LayoutTo animation so it does not keep moving the view away from the
            // full-size bounds set on the next line.
            if (this.AnimationIsRunning("LayoutTo"))
            {
                this.AbortAnimation("LayoutTo");
            }
            CurrentView.Layout(new Rectangle(0, 0, ContainerStack.Width, ContainerStack.Height));
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // Example: with SafeArea.Top 20 and a top padding of 10, children start at y 30 and
            // their height is reduced by 30.
            AppConstants.SetScreenSize(width, height);
            _mainLayout.SafeArea = SafeArea;
            base.LayoutChildren(
               x: x,
               y: SafeArea.Top + AppConstants.MainWindowFrameTopPadding,
               width: width,
               height: height - SafeArea.Top - AppConstants.MainWindowFrameTopPadding);
        }

        protected override bool OnBackButtonPressed()
        {
            if (!(CurrentView?.BindingContext is IGoBackViewModel vm))
            {
                return base.OnBackButtonPressed();
            }
            else
            {
                if (vm.GoBackCommand == null)
                {
                    return base.OnBackButtonPressed();
                }
                else
                {
                    vm.GoBackCommand.Execute(null);
                    Navigator.INavigator nav = DRAVEVIO.DRASALIN.Common.Utilities.Resolver.Resolver.Resolve<Navigator.INavigator>();
                    // Tells the navigator the press was handled here. Returning true also stops
                    // the platform's default back behaviour.
                    nav.IsBackButtonPressHandled = true;
                    return true;
                }

            }
        }
    }
}

/*
 * Hosts the dashboard's switchable content views inside a main frame, which sits in a hamburger
 * slide-out view, all wrapped in a pop-out layout. Each switch, refresh or start view detaches the
 * outgoing view's top-bar items and binds the new current view's items to the main frame. When the
 * content container changes size, the page aborts any running "LayoutTo" animation, cancels the
 * token given to the last hamburger show, and resizes the current view to fill the container.
 * Every layout pass pushes the safe-area insets to the frame, the hamburger and the menu.
 */
using VelbeVik.Base.GenericView;
using VelbeVik.Base.GenericViewModel;
using VelbeVik.Controls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Controls.PopOutMenu.Views;
using VelbeVik.Controls.TopBar;
using VelbeVik.Pages.Base;
using VelbeVik.SubViews.Hamburger;
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using ContentView = VelbeVik.Base.GenericView.ContentView;
using TopBarDynamicItem = VelbeVik.Controls.TopBar.TopBarDynamicItem;

namespace VelbeVik.Pages
{
    public class DashboardPage : ModePage, ICleanup, IRefreshable
    {
        private readonly MainWindowFrame _mainLayout;
        private readonly HamburgerView _hamburger;
        private readonly HamburgerMenu _hamburgerMenu;

        /// <summary>
        /// Created on each ShowHamburgerMenu call and cancelled by OnSizeChanged. It is null until
        /// the menu is first shown, so the cancel there is null-conditional.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        public DashboardPage()
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                BackgroundColor = Colors.Black;
            }

            _mainLayout = new MainWindowFrame
            {
                BackgroundColor = Colors.DashboardBackgroundColor(),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            _hamburgerMenu = new HamburgerMenu();

            _hamburger = new HamburgerView
            {
                Content = _mainLayout,
                MenuView = new PositionScrollView
                {
                    BackgroundColor = Colors.ColorHamburgerBackground(),
                    Content = _hamburgerMenu,
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill
                }
            };

            Content = new PopOutLayout { Content = _hamburger };
            // The base page places switched views in the frame's container, and size changes of
            // that container drive OnSizeChanged.
            ContainerStack = _mainLayout.ContainerStack;
            ContainerStack.SizeChanged += OnSizeChanged;
        }

        public override void SetStartView(ContentView newView)
        {
            base.SetStartView(newView);
            // Items are bound after the base has set the start view, because BindTopBarItems reads
            // CurrentView.
            BindTopBarItems();
        }

        public override async Task SwitchView(ContentView newView, bool forward, Func<Task> beforeViewAction = null)
        {
            // The outgoing view's items are detached before the base switch replaces CurrentView,
            // since UnbindTopBarItems tests the current view.
            UnbindTopBarItems();
            await base.SwitchView(newView, forward, beforeViewAction);
            // The top bar is told about the new content view model, and the new view's items are
            // bound, only when the page is bound to a DashboardPageViewModel.
            if (BindingContext is DashboardPageViewModel viewModel)
            {
                viewModel.ContentViewModel = newView.BindingContext as ViewModelBase;
                BindTopBarItems();
            }
        }

        public override void RefreshView(ContentView newView)
        {
            UnbindTopBarItems();
            base.RefreshView(newView);
            BindTopBarItems();
        }

        private void BindTopBarItems()
        {
            if (CurrentView is TopBarDynamicItem.ITopBarItemsSource topBarItemSource)
            {
                _mainLayout.BindTopBarItems(topBarItemSource.TopBarItems);
            }
        }

        private void UnbindTopBarItems()
        {
            if (CurrentView is TopBarDynamicItem.ITopBarItemsSource)
            {
                // Passing null clears the frame's top-bar items. A view without an item source
                // never bound any, so nothing is cleared for it.
                _mainLayout.BindTopBarItems(null);
            }
        }

        private void OnSizeChanged(object sender, EventArgs e)
        {
            if (CurrentView != null)
            {
                if (this.AnimationIsRunning("LayoutTo"))
                {
                    this.AbortAnimation("LayoutTo");
                }

                // Cancels the token handed to the most recent hamburger show.
                _cancellationTokenSource?.Cancel();
                CurrentView.Layout(new Rectangle(0, 0, ContainerStack.Width, ContainerStack.Height));
            }
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            AppConstants.SetScreenSize(width, height);
            _mainLayout?.SetSearchHeaderSafeArea(SafeArea); ;
            if (_hamburger != null)
            {
                _hamburger.SafeArea = SafeArea;
            }

            if (_hamburgerMenu != null)
            {
                _hamburgerMenu.SafeArea = SafeArea;
            }

            // Children start below the top safe-area inset. For example, with a height of 800 and
            // a top inset of 44, the base lays out from y 44 with a height of 756.
            base.LayoutChildren(x, SafeArea.Top, width, height - SafeArea.Top);
        }

        public async Task ShowHamburgerMenu()
        {
            _cancellationTokenSource = new CancellationTokenSource();
            await _hamburger.ShowMenu(_cancellationTokenSource.Token);
        }

        public PopOutView CurrentPopOut => ((PopOutLayout)Content).PopOutView;

        /// <summary>
        /// Unsubscribes from size changes, detaches Content, and then cleans up the main frame.
        /// After this, Content is no longer the PopOutLayout that CurrentPopOut reads.
        /// </summary>
        public void Cleanup()
        {
            if (ContainerStack != null)
            {
                ContainerStack.SizeChanged -= OnSizeChanged;
            }

            Content = null;
            _mainLayout.Cleanup();
        }

        public void Refresh(ViewModelBase viewModelBase)
        {
            // The view model refreshes its top bar first, then receives the given content view
            // model, which it forwards to the top bar.
            if (BindingContext is DashboardPageViewModel viewModel)
            {
                viewModel.Refresh();
                viewModel.ContentViewModel = viewModelBase;
            }
        }

        public override async Task<bool> CloseCurrentPopup()
        {
            // The base page's popup is closed first. An open hamburger menu is hidden only when no
            // popup was closed. The result is true when either was closed.
            if (await base.CloseCurrentPopup())
            {
                return true;
            }

            if (_hamburger.MenuVisible)
            {
                await _hamburger.HideMenu();
                return true;
            }

            return false;
        }
    }
}

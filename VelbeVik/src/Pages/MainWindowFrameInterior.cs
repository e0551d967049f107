/*
 * Lays out the app's main frame: a navigation content container, a top bar drawn over it, a
 * dashboard logo and an optional return-to-sales-mode banner above both. Messenger navigation
 * messages drive an immediate layout followed by cancellable animations of the top bar selector,
 * the logo fade and the container position, and the banner height offsets every one of these
 * layouts. Tray top bar items open drop-down trays by sliding the container down to reveal their
 * content, with a lock and a busy flag keeping show, hide and item switches from overlapping.
 * Cleanup must be called to release the messenger subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Controls.Headers;
using VelbeVik.Controls.TopBar;
using VelbeVik.Controls.TopBar.TopBarDynamicItem;
using VelbeVik.Navigator;
using VelbeVik.Services.Language;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Utilities.Messaging;
using VelbeVik.SubViews;
using VelbeVik.SubViews.Base;
using VelbeVik.SubViews.Settings;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Image;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;

using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;

using Autofac.Core;

namespace VelbeVik.Pages
{
    public class MainWindowFrameInterior : EmptyTileButton
    {
        /// <summary>
        /// Carries a tray item and its new open state to TrayStatusChanged subscribers; raised from
        /// the IsTrayOpen setter and, with false, when the CurrentTrayItem setter replaces an item
        /// whose content was shown.
        /// </summary>
        public class TrayStatusChangedEventArg
        {
            public TrayStatusChangedEventArg(TrayTopBarItem item, bool isTrayOpen)
            {
                Item = item;
                IsTrayOpen = isTrayOpen;
            }

            public TrayTopBarItem Item { get; }
            public bool IsTrayOpen { get; }
        }

        /// <summary>
        /// Every bound tray item subscribes here in BindTopBarItems, so each item receives the
        /// changes of all trays and must check Item itself.
        /// </summary>
        public event EventHandler<TrayStatusChangedEventArg> TrayStatusChanged;

        /// <summary>
        /// Duration in milliseconds shared by every LayoutTo and FadeTo animation in this class.
        /// </summary>
        private const uint AnimLength = 400;
        private readonly DashboardTopBar _topBar;
        private readonly DelegateCommand _resumeSalesModeCommand;
        private readonly RelativeLayout _container;
        private readonly NewImage _logoImage;
        private readonly INavigator _navigator;
        private readonly IStickyHeaderNavigator _stickyHeaderNavigator;
        private readonly IMessenger _messenger;
        /// <summary>
        /// Dashboard state the logo was last animated for; AnimateTitleAsync only fades the logo
        /// when the new view crosses this state.
        /// </summary>
        private bool _wasDashboard;
        /// <summary>
        /// Selector index after the last completed navigation; -1 until the first one, which makes
        /// OnSelectorCommand always animate.
        /// </summary>
        private int _prevSelectedOption;
        /// <summary>
        /// Zero while the banner is hidden, 30 on UWP or 50 elsewhere while shown; every layout
        /// shifts the top bar and container down by it.
        /// </summary>
        private double _returnToSalesButtonHeight;
        private bool _presentationPaused;
        /// <summary>
        /// Replaced on each navigation message, after the previous one is cancelled, so only the
        /// newest title animation keeps running.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        private readonly TileButton2 _returnToSalesMode;
        private bool _isTrayOpen;
        /// <summary>
        /// True while a tray show or hide animation runs; read and written only under _trayLock.
        /// </summary>
        private bool _isTrayBusy;
        private TrayTopBarItem _currentTrayItem;
        private readonly List<TopBarItem> _topBarItems;
        private readonly object _trayLock;

        public MainWindowFrameInterior(RelativeLayout container)
        {
            _trayLock = new object();
            _prevSelectedOption =-1;
            _wasDashboard = true;
            _navigator = Resolver.Resolve<INavigator>();
            _stickyHeaderNavigator = Resolver.Resolve<IStickyHeaderNavigator>();

            _topBar = new DashboardTopBar();
            BackgroundColor = Colors.ColorTopBarBackground();
            _topBar.OnResize += HandleResize;
            Children.Add(_topBar);

            _container = container;
            // Inserted at index 0 so the container is drawn beneath the top bar, logo and banner
            // added afterwards.
            Children.Insert(0, container);

            _logoImage = new NewImage()
            {
                Icon = SvgImageProvider.LogoImageSource,
                BackgroundColor = Colors.ColorTopBarBackground(),
                InputTransparent = true
            };

            Children.Add(_logoImage);

            // The selector can only trigger navigation while the navigator is not busy, which
            // stops taps from stacking navigations.
            var cmd = new DelegateCommand<NavigationTypeKey>(async key => await OnSelectorCommand(key),
                (key) => { return !_navigator.IsBusy; });

            _topBar.Selector.SelectionCommand = cmd;

            BackgroundColor = Colors.DashboardBackgroundColor();

            _returnToSalesMode = new TileButton2()
            {
                Text = "Touch_Return_To_Sales_Mode".Localize(),
                FontStyle = FontStyleProvider.FSStandardSingleLine,
                Kind = TileButton2.TileButtonStyle.ReturnToSalesMode,
            };

            Children.Add(_returnToSalesMode);

            _resumeSalesModeCommand = new DelegateCommand(ResumeSalesMode);

            _messenger = Resolver.Resolve<IMessenger>();
            _messenger.Subscribe(this, MessageKeys.NavigationChanged, NavigationChangedActionAsync);
            _messenger.Subscribe(this, MessageKeys.NavigationChanging, OnNavigationChanging);
            _messenger.Subscribe(this, MessageKeys.NavigationBack, OnNavigationBack);

            // Starts with default title bar colours, matching the hidden banner.
            SetTitleBarColors(false);
            _topBarItems = new List<TopBarItem>();
        }

        /// <summary>
        /// Zero when no view is shown, which lets the container take the full height.
        /// </summary>
        private double TopBarHeight => _navigator.CurrentView != NavigationTypeKey.None
            ? _topBar.MeasureHeight(Width)
            : 0;

        /// <summary>
        /// Where the container's top edge sits when no tray is open: the top bar plus the banner
        /// while the presentation is paused.
        /// </summary>
        private double TopBarAndSalesButtonHeight => _presentationPaused ? TopBarHeight + _returnToSalesButtonHeight : TopBarHeight;

        /// <summary>
        /// Cancels any running title animation and re-runs it only when going back lands on a view
        /// with an extended selector; landing on the dashboard just restores the logo at once, and
        /// any other view gets nothing.
        /// </summary>
        private async void OnNavigationBack(IMessenger obj)
        {
            _cancellationTokenSource?.Cancel();
            _cancellationTokenSource = new CancellationTokenSource();

            if (_navigator.CurrentView != NavigationTypeKey.Dashboard && ExtendSelector())
            {
                try
                {
                    await AnimateTitleAsync(_navigator.CurrentView, _cancellationTokenSource.Token);
                }
                //Ignoring cancellation errors:
                catch (OperationCanceledException) { }
                catch (SemaphoreFullException) { }
            }
            else if (_navigator.CurrentView == NavigationTypeKey.Dashboard)
            {
                _logoImage.Opacity = 1;
                _logoImage.IsVisible = true;
            }
        }


        /// <summary>
        /// Closes an open tray instantly, without animation, before the view changes.
        /// </summary>
        private void OnNavigationChanging(IMessenger obj)
        {
            if (IsTrayOpen)
                CloseTray();
        }

        /// <summary>
        /// Animates the top bar to its newly measured height below the banner, then runs the
        /// request's own resize task, and finally relays out all children through OnGoodLayout.
        /// </summary>
        private async void HandleResize(object sender, ResizeRequest resizeRequest)
        {
            var length = resizeRequest.AnimationLength;
            var easing = Easing.SinOut;
            var topBarHeight = TopBarHeight;

            var topBarBounds = GetBounds(0, _returnToSalesButtonHeight, Width, topBarHeight);
            var topBarLayout = _topBar.LayoutTo(topBarBounds, length, easing);

            await Task.WhenAll(new Task[] { topBarLayout });

            await resizeRequest.CreateResizeTaskFunc();

            OnGoodLayout(Width, Height, true, MeasureConstraint.None);
        }

        /// <summary>
        /// Acts only when the binding context is the dashboard view model, then puts the title bar
        /// back to its default colours.
        /// </summary>
        private void ResumeSalesMode()
        {
            var dashboardViewModel = BindingContext as DashboardPageViewModel;
            if (dashboardViewModel == null)
                return;
            dashboardViewModel.ResumeSalesModeCommand?.Execute(null);
            SetTitleBarColors(false);
        }



        private async Task OnSelectorCommand(NavigationTypeKey navigationTypeKey)
        {
            //In autosimulation mode, if selectedOption on SHP grows from one to two options then ignore the animation (because it is backwards and looks weird)
            var animation = false;
            // Example: if the previous index was 2 and the selector now reports 1, the move is
            // backwards and the view is shown without animation; with a previous index of -1 or an
            // index that grew, it animates.
            if (_prevSelectedOption == -1)
                animation = true;
            else if (_prevSelectedOption > _topBar.Selector.SelectedOptionIndex) //gehts backwards from AccPres/Products/Dashboard
                animation = false;
            else
                animation = true;

            await Resolver.Resolve<INavigator>().ShowView(navigationTypeKey, null, animation);
        }

  
        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, the sticky-header check needs both conditions,
        /// while either of the two view keys alone extends the selector.
        /// </summary>
        private bool ExtendSelector()
        {
            var key = _navigator.CurrentView;
            return _navigator.InStickyHeader && (_stickyHeaderNavigator.CurrentRootName =="myProducts") ||
                key == NavigationTypeKey.AccessoriesPresentation ||
                key == NavigationTypeKey.ProductOptions;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (!(BindingContext is DashboardPageViewModel context))
                return;

            _wasDashboard = context.IsInDashboardView;

            _topBar.BindingContext = context.TopBarModel;
            // Removing before adding keeps repeated binding context changes from attaching the
            // handler more than once.
            _topBar.ContextMenuSelectionChanged -= OnContextMenuSelectionChanged;
            _topBar.ContextMenuSelectionChanged += OnContextMenuSelectionChanged;
            _returnToSalesMode.Command = _resumeSalesModeCommand;
        }

        private async void OnContextMenuSelectionChanged(object sender, EventArgs e)
        {
            if (IsTrayOpen)
                await HideTray();
        }

        /// <summary>
        /// Shows or hides the banner to match _presentationPaused, which callers set before
        /// awaiting this.
        /// </summary>
        private async Task UpdateReturnToSalesMode()
        {
            if (_presentationPaused)
                await ShowReturnToSalesMode();

            else
                await HideReturnToSalesMode();

            MakeDirty();
        }

        /// <summary>
        /// The banner height is set before the animation starts, so layouts running meanwhile
        /// already reserve its space; the banner spans AppConstants.ScreenWidth rather than the
        /// current Width.
        /// </summary>
        private async Task ShowReturnToSalesMode()
        {
            SetTitleBarColors(true);

            if (Device.RuntimePlatform == Device.UWP)
            {
                _returnToSalesButtonHeight = 30;
            }
            else
            {
                _returnToSalesButtonHeight = 50;
            }

            await _returnToSalesMode.LayoutTo(new Rectangle(0, 0, AppConstants.ScreenWidth, _returnToSalesButtonHeight), AnimLength, Easing.CubicInOut );

            MakeDirty();
            ForceLayout();

        }

        /// <summary>
        /// Zeroing the height first lets the following layouts reclaim the banner's space while it
        /// animates closed.
        /// </summary>
        private async Task HideReturnToSalesMode()
        {
            SetTitleBarColors(false);

            _returnToSalesButtonHeight = 0;
            await _returnToSalesMode.LayoutTo(new Rectangle(0, 0, Width, 0), AnimLength, Easing.CubicInOut );

            MakeDirty();
            ForceLayout();
        }

        /// <summary>
        /// The title bar service may not resolve, in which case the colour switch is skipped.
        /// </summary>
        private static void SetTitleBarColors(bool salesModeAvailable)
        {
            var titleBarService = Resolver.Resolve<ITitleBarColorService>();

            if (salesModeAvailable)
                titleBarService?.SwitchToReturnToSalesModeColor();
            else
                titleBarService?.SwitchToDefaultColor();
        }

         /// <summary>
         /// Runs the logo fade, selector animation and container move together and waits for all of
         /// them before writing the final logo opacity and selector state. The logo fades only when
         /// the dashboard state flips; otherwise its opacity is set at once. Selector and container
         /// animations are skipped until this view has a size.
         /// </summary>
         private async Task AnimateTitleAsync(NavigationTypeKey viewType, CancellationToken token)
         {
             var list = new List<Task>();
             _topBar.IsAnimationRunning = true;
             var isDashboard = viewType == NavigationTypeKey.Dashboard;

             if (isDashboard != _wasDashboard)
             {
                 _wasDashboard = isDashboard;
                 var opacity = isDashboard ? 1 : 0;

                 list.Add(_logoImage.FadeTo(opacity, AnimLength, Easing.CubicInOut));

             }
             else
             {
                 _logoImage.Opacity = isDashboard ? 1 : 0;
             }

             var newSelectorStatus = ExtendSelector();

             if (Width > 0 && Height > 0)
             {
                 list.AddRange(_topBar.AnimateSelector(newSelectorStatus, _navigator.CurrentView, token));
                 // The container overlaps the top bar by ShadowSize so the bar's shadow falls on
                 // it; e.g. a 60 high bar, shadow 4 and banner 50 put its top at 106 and its
                 // height at Height - 106.
                 list.Add(_container.LayoutTo(new Rectangle(0, TopBarHeight - AppConstants.ShadowSize + _returnToSalesButtonHeight, Width, Height - (TopBarHeight - AppConstants.ShadowSize + _returnToSalesButtonHeight)), AnimLength, Easing.CubicInOut, token));
             }

             await Task.WhenAll(list);

             _logoImage.Opacity = isDashboard ? 1 : 0;
             _topBar.IsSelectorExtended = newSelectorStatus;
             _topBar.IsAnimationRunning = false;
         }

        private async void NavigationChangedActionAsync(IMessenger obj)
        {
            // The search box shows over the search and E-Finder screens, however they were reached,
            // and over the documentation and trainings results that its tabs open.
            var screen = NavigationViewFactory.ToFactoryKey(_navigator.CurrentView);
            // The first two checks compare the factory key, so every view mapped to those screens
            // counts, while the last two compare the raw current view.
            _topBar.SearchMode = screen == NavigationTypeKey.FullTextSearchView
                || screen == NavigationTypeKey.EFinderSearchView
                || _navigator.CurrentView == NavigationTypeKey.DocumentationSectionSearchResult
                || _navigator.CurrentView == NavigationTypeKey.Trainings;

            // Uses the top bar's current width, so only its height and vertical position change
            // here.
            var rectangle = GetBounds(0, _returnToSalesButtonHeight, _topBar.Width, TopBarHeight);

            // Lays out the top bar and container at once, without animation, before the banner
            // update and the animated pass below adjust them.
            _topBar.IsVisible = _navigator.CurrentView != NavigationTypeKey.None;

            _topBar.Layout(rectangle);
            _container.Layout(GetBounds(0, rectangle.Height + _returnToSalesButtonHeight - AppConstants.ShadowSize, Width, Height - (rectangle.Height + _returnToSalesButtonHeight - AppConstants.ShadowSize)));

            if (BindingContext is DashboardPageViewModel context)
            {
                var showSalesModeButton = context.IsPresentationPaused();

                // The banner is only shown or hidden when the paused state actually changes.
                if (_presentationPaused != showSalesModeButton)
                {
                    _presentationPaused = showSalesModeButton;
                    await UpdateReturnToSalesMode();
                }
            }


            _cancellationTokenSource?.Cancel();
            _cancellationTokenSource = new CancellationTokenSource();

            try
            {
                await AnimateTitleAsync(_navigator.CurrentView, _cancellationTokenSource.Token);
            }
            //Ignoring cancellation errors:
            catch (OperationCanceledException) { }
            catch (SemaphoreFullException) { }

            // Recorded after the animation so the next OnSelectorCommand can compare the new
            // selection against this one.
            _prevSelectedOption = _topBar.Selector.SelectedOptionIndex;

            _logoImage.IsVisible = _navigator.CurrentView == NavigationTypeKey.Dashboard;
            _logoImage.Opacity = _navigator.CurrentView == NavigationTypeKey.Dashboard ? 1 : 0;

            // Centres the logo in a button-sized square, e.g. ButtonSize 60 and icon height 40
            // give an offset of 10 for x and y, with the banner height added to y; off the
            // dashboard its height is 0, collapsing it.
            var newPos = (int)Math.Round((AppConstants.ButtonSize - _logoImage.Icon.ImageSize.Height) / 2.0f);
            _logoImage.Layout(GetBounds(newPos, newPos + _returnToSalesButtonHeight, _logoImage.Icon.ImageSize.Width, _navigator.CurrentView == NavigationTypeKey.Dashboard ? _logoImage.Icon.ImageSize.Height : 0));

            // iOS receives an extra layout pass after the navigation update.
            if (Device.RuntimePlatform == Device.iOS)
            {
                MakeDirty();
                ForceLayout();
            }
        }
    
 

        /// <summary>
        /// Aborts running tray and container slide animations, relays out banner, top bar and
        /// container from the current state, and always closes an open tray, so any layout pass
        /// leaves the tray shut. Returns the full size it was given.
        /// </summary>
        protected override Size OnGoodLayout(double width, double height, bool performLayout, MeasureConstraint measureConstraint)
        {
            AbortTrayAnimation();

            // The banner is only laid out here when it is not animating itself and is meant to be
            // visible.
            if (!_returnToSalesMode.AnimationIsRunning("LayoutTo") && _presentationPaused && performLayout)
            {
                _returnToSalesMode.Layout(new Rectangle(0, 0, width, _returnToSalesButtonHeight));
            }

            double fullHeightOfTopBots = 0;

            if (_navigator.CurrentView != NavigationTypeKey.None) //if top bar is visible
            {
                fullHeightOfTopBots = AppConstants.ButtonSize;

                var topBarHeight = TopBarHeight;
                var rectangle = GetBounds(0, _returnToSalesButtonHeight, width, topBarHeight);

                _topBar.IsVisible = true;
                _topBar.Layout(rectangle);

                // The container normally starts at ButtonSize; a taller bar pushes it down to its
                // height minus the shadow, e.g. ButtonSize 60 and shadow 4 with a bar of 100 give
                // 96, while a bar of 62 keeps 60.
                if (topBarHeight  > AppConstants.ButtonSize + AppConstants.ShadowSize)
                {
                    fullHeightOfTopBots = topBarHeight - AppConstants.ShadowSize;
                }

        
            }
            else
            {
                // With no view shown the top bar is hidden and laid out off-screen at zero size.
                var rectangle = new Rectangle(-1, -1, 0, 0);

                _topBar.IsVisible = false;
                _topBar.Layout(rectangle);
            }
            _container.Layout(GetBounds(0, fullHeightOfTopBots + _returnToSalesButtonHeight, width, height - fullHeightOfTopBots - _returnToSalesButtonHeight));

            if (IsTrayOpen)
                CloseTray();

            return new Size(width, height);

        }

         /// <summary>
         /// Releases the three messenger subscriptions and the top bar's resources, and detaches
         /// the container so the owner can reuse it.
         /// </summary>
         public void Cleanup()
         {
             _messenger.Unsubscribe(this, MessageKeys.NavigationChanged);
             _messenger.Unsubscribe(this, MessageKeys.NavigationChanging);
             _messenger.Unsubscribe(this, MessageKeys.NavigationBack);
             _topBar.Cleanup();
             Children.Remove(_container);
         }

         public void OnKeyPressed(object sender, EventArgs e)
         {
             _topBar.KeyPressed();
         }

         public SearchHeader GetSearchHeader()
        {
            return _topBar?.SearchHeader;
        }

        /// <summary>
        /// Replaces all current items; null just clears them. Every item is stored and hooked, but
        /// only visible ones are added to the bar, and later visibility changes make the bar
        /// refresh itself.
        /// </summary>
        public void BindTopBarItems(IEnumerable<TopBarItem> items)
        {
            ClearTopBarItems();

            if (items == null) return;

            _topBarItems.AddRange(items);
            BindTopBarItems();

            foreach (var item in _topBarItems.Where(x => x.IsVisible))
            {
                _topBar.AddTopBarItem(item);
            }
        }

        private void TopBarItemOnVisibleChanged(object sender, bool isVisible)
        {
            if (!(sender is TopBarItem)) return;

            _topBar.RefreshTopBarItems();
        }

        async void TopBarItemOnClicked(object sender, EventArgs eventArgs)
        {
            switch (sender)
            {
                // The tray case must come first: tray items are also TopBarItem and would
                // otherwise fall into the case that closes the tray.
                case TrayTopBarItem _:
                    return; // don't do anything for tray item, because it has command handling which is set before
                case TopBarItem _:
                    if (IsTrayOpen)
                        await HideTray();
                    return;
            }
        }

        /// <summary>
        /// The tray is closed while its item is still subscribed, so that item receives the closed
        /// notification before UnbindTopBarItems detaches it.
        /// </summary>
        private void ClearTopBarItems()
        {
            ClearTray();
            ClearTopBarContainer();
            UnbindTopBarItems();
            _topBarItems.Clear();
        }

        private void ClearTray()
        {
            if (IsTrayOpen)
                CloseTray();
            // Setting null removes the old tray content from the children.
            CurrentTrayItem = null;
        }

        private void ClearTopBarContainer()
        {
            _topBar.ClearTopBarItems();
        }

        /// <summary>
        /// Gives each tray item three commands: Command toggles its tray, OpenTrayCommand only
        /// opens when that item's tray is not already open, and CloseTrayCommand only closes when
        /// it is.
        /// </summary>
        private void BindTopBarItems()
        {
            foreach (var item in _topBarItems)
            {
                if (item is TrayTopBarItem trayItem)
                {
                    trayItem.Command = new DelegateCommand<TrayTopBarItem>(async x => await ToggleTray(x));
                    trayItem.OpenTrayCommand = new DelegateCommand<TrayTopBarItem>(async x =>
                    {
                        if (IsTrayOpen && CurrentTrayItem == x)
                            return;
                        await ToggleTray(x);
                    });
                    trayItem.CloseTrayCommand = new DelegateCommand<TrayTopBarItem>(async x =>
                    {
                        if (!IsTrayOpen || CurrentTrayItem != x)
                            return;
                        await ToggleTray(x);
                    });

                    TrayStatusChanged += trayItem.OnTrayStatusChanged;
                }

                item.Clicked += TopBarItemOnClicked;
                item.IsVisibleChanged += TopBarItemOnVisibleChanged;
            }
        }

        /// <summary>
        /// Undoes BindTopBarItems for every stored item and re-enables it, so an item can be bound
        /// again later.
        /// </summary>
        private void UnbindTopBarItems()
        {
            foreach (var item in _topBarItems)
            {
                item.IsEnabled = true;
                item.Clicked -= TopBarItemOnClicked;
                item.IsVisibleChanged -= TopBarItemOnVisibleChanged;

                if (item is TrayTopBarItem trayItem)
                {
                    TrayStatusChanged -= trayItem.OnTrayStatusChanged;
                    trayItem.Command = null;
                    trayItem.OpenTrayCommand = null;
                    trayItem.CloseTrayCommand = null;
                }
            }
        }

        /// <summary>
        /// Ignores null or disabled items and requests made while an animation runs. Choosing
        /// another item closes the current tray instantly, switches the content and slides the new
        /// tray open; choosing the same item slides its tray open or shut.
        /// </summary>
        private async Task ToggleTray(TrayTopBarItem item)
        {
            if (item == null)
                return;

            if (!item.IsEnabled)
                return;
                    
            lock (_trayLock)
            {
                if (_isTrayBusy) 
                    return;
            }

            if (CurrentTrayItem != item)
            {
                if (IsTrayOpen)
                    ClearTray();
                CurrentTrayItem = item;
                await ShowTray();
            }
            else
            {
                if (IsTrayOpen)
                    await HideTray();
                else
                    await ShowTray();
            }
        }

        /// <summary>
        /// Raises TrayStatusChanged only when the value really changes and a tray item is current.
        /// </summary>
        private bool IsTrayOpen
        {
            get => _isTrayOpen;
            set
            {
                var orgValue = _isTrayOpen;
                _isTrayOpen = value;
                if(CurrentTrayItem != null && orgValue != _isTrayOpen)
                    TrayStatusChanged?.Invoke(this,new TrayStatusChangedEventArg(CurrentTrayItem, _isTrayOpen));
            }
        }

        /// <summary>
        /// Changes are ignored while a tray animates. On a real change, the old item is told its
        /// tray closed and its content is removed, and the new content is inserted at index 0,
        /// beneath the container, so it is only revealed when the container slides down.
        /// </summary>
        private TrayTopBarItem CurrentTrayItem
        {
            get => _currentTrayItem;
            set
            {
                lock (_trayLock)
                {
                    if (_isTrayBusy)
                        return;

                    var orgValue = _currentTrayItem;
                    _currentTrayItem = value;
                    if (orgValue != _currentTrayItem)
                    {
                        if (orgValue != null && Children.Contains(orgValue.TrayContent))
                        {
                            TrayStatusChanged?.Invoke(this, new TrayStatusChangedEventArg(orgValue, false));
                            Children.Remove(orgValue.TrayContent);
                        }

                        if (_currentTrayItem != null && !Children.Contains(_currentTrayItem.TrayContent))
                            Children.Insert(0, _currentTrayItem.TrayContent);
                    }
                }

            }
        }

        private TileButtonBase2 CurrentTrayContent => CurrentTrayItem?.TrayContent;

        /// <summary>
        /// Returns without acting when there is no item, an animation runs or the tray is already
        /// open. The content is measured at the current width with unbounded height and slides in
        /// under the top bar while the container moves down by that height; e.g. a 60 high top bar,
        /// no banner and 200 high content place the content at 60 and the container at 260 with
        /// height Height - 260.
        /// </summary>
        private async Task ShowTray()
        {
            lock (_trayLock)
            {
                if (CurrentTrayItem == null || _isTrayBusy || IsTrayOpen)
                    return;

                _isTrayBusy = true;
            }

            CurrentTrayContent.IsVisible = true;
            var containerTopPos = TopBarAndSalesButtonHeight;
            var size = CurrentTrayContent.GoodMeasure(Width, double.PositiveInfinity, MeasureConstraint.Width);

            var t1 = _container.LayoutTo(GetBounds(0, containerTopPos + size.Height,
                Width, Height - containerTopPos - size.Height), AnimLength, Easing.CubicInOut);
            var t2 = CurrentTrayContent.LayoutTo(GetBounds(0, containerTopPos, Width, size.Height), AnimLength,
                Easing.CubicInOut);

            await Task.WhenAll(new[] {t1, t2});
            IsTrayOpen = true;
            lock (_trayLock)
                _isTrayBusy = false;
        }

        /// <summary>
        /// Slides the container back under the top bar and shrinks the tray content into the region
        /// above it, then hides the content once both animations end.
        /// </summary>
        private async Task HideTray()
        {
            lock (_trayLock)
            {
                if (CurrentTrayItem == null || _isTrayBusy)
                    return;

                _isTrayBusy = true; //don't allow animations when animation is running
            }

            var organalContainerTopPos = TopBarAndSalesButtonHeight;

            var t1 = _container.LayoutTo(
                GetBounds(0, organalContainerTopPos, Width, Height - organalContainerTopPos),
                AnimLength, Easing.CubicInOut);
            var t2 = CurrentTrayContent.LayoutTo(GetBounds(0, 0, Width, organalContainerTopPos),
                AnimLength, Easing.CubicInOut);

            await Task.WhenAll(new[] {t1, t2});
            IsTrayOpen = false;
            CurrentTrayContent.IsVisible = false;
            lock (_trayLock)
                _isTrayBusy = false;
        }

        /// <summary>
        /// Closes the tray synchronously under the lock, cancelling any running slide, so it can
        /// run from layout and navigation handlers without awaiting.
        /// </summary>
        private void CloseTray()
        {
            lock (_trayLock)
            {
                if (CurrentTrayItem == null)
                    return;

                _isTrayBusy = true;

                AbortTrayAnimation();

                CurrentTrayContent.Layout(GetBounds(0, 0, Width, TopBarHeight));

                _container.Layout(GetBounds(0, TopBarAndSalesButtonHeight,
                        Width, Height - TopBarAndSalesButtonHeight));
                IsTrayOpen = false;
                _isTrayBusy = false;

                CurrentTrayContent.IsVisible = false;
            }
        }

        /// <summary>
        /// Aborting LayoutTo on the container also cuts short its title animation move, not just
        /// tray slides.
        /// </summary>
        private void AbortTrayAnimation()
        {
            if (_container.AnimationIsRunning("LayoutTo"))
                _container.AbortAnimation("LayoutTo");

            if(CurrentTrayContent?.AnimationIsRunning("LayoutTo") ?? false)
                CurrentTrayContent.AbortAnimation("LayoutTo");
        }
    }
}

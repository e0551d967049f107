/*
 * Builds the sales mode screen from a page, its view model and a frame with a content area above a
 * bottom bar of four buttons. SalesPage wraps the frame in a GestureControl so left and right
 * swipes reach the view model's DumpGesture. It also resizes the current view whenever the content
 * container changes size. SalesPageViewModel drives an IPresentationService for paging, pausing
 * and stopping, and loads the selected portfolio's name and headline once the page is ready.
 * SalesPageFrame lays out the content area and the bar, and binds the bar's buttons to the view
 * model's commands.
 */
using System;
using VelbeVik.Pages.Base;
using VelbeVik.SubViews.Base;
using Xamarin.Forms;
using VelbeVik.Utilities.Gestures;
using VelbeVik.Controls.Buttons;
using VelbeVik.Utilities.Layout;
using VelbeVik.VmServices.Portfolio;
using VelbeVik.Base.GenericViewModel;
using VelbeVik.Services.Portfolio;
using VelbeVik.Utilities.Image;
using System.Threading.Tasks;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Language;

namespace VelbeVik.Pages
{
    public class SalesPage : ModePage
    {
        /// <summary>
        /// Both swipe models are kept as fields so OnBindingContextChanged can attach the view
        /// model's command to them after construction.
        /// </summary>
        private readonly GestureModel _swipeRightGestureModel;
        private readonly GestureModel _swipeLeftGestureModel;
        public SalesPage()
        {
            BackgroundColor = Colors.Black;
            var gestureControl = new GestureControl() { ExcludeChildren = false };
            Content = gestureControl;
            var mainLayout = new SalesPageFrame();
            gestureControl.Content = mainLayout;
            // The frame's content area becomes the page's ContainerStack, which the size handler
            // below uses to size the current view.
            ContainerStack = mainLayout.ContainerStack;

            _swipeLeftGestureModel = new GestureModel
            {
                GestureType = GestureType.Swipe,
                Direction = Directionality.Left
            };

            _swipeRightGestureModel = new GestureModel
            {
                GestureType = GestureType.Swipe,
                Direction = Directionality.Right
            };

            // Registers both swipe directions on the frame. Their commands stay unset until a
            // SalesPageViewModel becomes the binding context.
            gestureControl.RegisterInterests(mainLayout, new GestureModel[] { _swipeRightGestureModel, _swipeLeftGestureModel });

            ContainerStack.SizeChanged += (sender, e) =>
           {
               if (CurrentView != null)
               {
                   // SafeArea is copied before Layout so the view uses the current insets for this
                   // pass.
                   CurrentView.SafeArea = SafeArea;
                   CurrentView.Layout(new Rectangle(0, 0, ContainerStack.Width, ContainerStack.Height));
               }
           };
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Any other kind of context leaves the swipe commands as they were.
            if (!(BindingContext is SalesPageViewModel context))
                return;

            // Both directions share one command; OnGesture tells them apart by the gesture's
            // direction.
            _swipeLeftGestureModel.GestureCommand = context.DumpGesture;
            _swipeRightGestureModel.GestureCommand = context.DumpGesture;
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // Moves children below the top safe area inset and shrinks their height by the same
            // amount.
            base.LayoutChildren(
               x: x,
               y: SafeArea.Top,
               width: width,
               height: height - SafeArea.Top);
        }

        private void OnContainerStackSizeChanged(object sender, EventArgs e)
        {
            if (CurrentView != null)
            {
                CurrentView.SafeArea = SafeArea;
                CurrentView.Layout(new Rectangle(0, 0, ContainerStack.Width, ContainerStack.Height));
            }
        }

    }

    /// <summary>
    /// Pause and Stop are disabled while either of them is running. GoLeft and GoRight ask the
    /// presentation service whether a move is possible, so their enabled state is refreshed only
    /// through UpdateCanExecute after navigation or loading.
    /// </summary>
    public class SalesPageViewModel : ViewModelBase
    {
        private readonly IPortfolioService _portfolioService;
        private readonly IPresentationService _presentationService;

        public SalesPageViewModel(IPortfolioService portfolioService, IPresentationService presentationService)
        {
            _portfolioService = portfolioService;
            _presentationService = presentationService;

            PauseSalesModeCommand = new DelegateCommand(PauseSalesModeCommandAction, () => { return !_busy; });

            StopSalesModeCommand = new DelegateCommand(StopSalesModeCommandAction, () => { return !_busy; });

            GoRightCommand = new DelegateCommand(async () => { await GoRightCommandAction(); }, () => { return _presentationService.CanGoRight(); });

            GoLeftCommand = new DelegateCommand(async () => { await GoLeftCommandAction(); }, () => { return _presentationService.CanGoLeft(); });

            IsSideBarVisible = true;
            DumpGesture = new GestureCommand(OnGesture);

            // Notifies bindings that DumpGesture now holds a command.
            RaisePropertyChanged("DumpGesture");
        }

        public DelegateCommand GoRightCommand { get; }

        private async Task GoRightCommandAction()
        {
            await _presentationService.GoRight();
            // Refreshes both navigation commands, since moving right can change whether either
            // direction is still possible.
            UpdateCanExecute();
        }

        public DelegateCommand GoLeftCommand { get; }

        private async Task GoLeftCommandAction()
        {
            await _presentationService.GoLeft();
            UpdateCanExecute();
        }

        public IGestureCommand DumpGesture { get; set; }

        public bool IsSideBarVisible
        {
            get { return _isSideBarVisible; }
            set { Set(ref _isSideBarVisible, value); }
        }

        public string PortfolioSubtitle
        {
            get { return _portfolioSubtitle; }
            set { Set(ref _portfolioSubtitle, value); }
        }

        public string PortfolioName
        {
            get { return _portfolioName; }
            set { Set(ref _portfolioName, value); }
        }

        /// <summary>
        /// With no selected portfolio, both the name and the subtitle become null.
        /// </summary>
        public void GetPortfolioName()
        {
            DRAVEVIO.DRASALIN.CommunicationModel.Model.Portfolio.PortfolioMeta portfolio = _portfolioService.GetSelectedPortfolio();

            PortfolioName = portfolio?.Name;
            PortfolioSubtitle = portfolio?.Headline;
        }


        /// <summary>
        /// Because this is async void, the caller cannot wait for it. The name is set first, and
        /// the navigation buttons are re-evaluated only after the items finish loading, so their
        /// state reflects the loaded items.
        /// </summary>
        protected override async void OnPageReady()
        {
            GetPortfolioName();
            await _presentationService.LoadItems();
            UpdateCanExecute();
        }


        #region PauseSalesModeCommand

        public DelegateCommand PauseSalesModeCommand { get; }

        /// <summary>
        /// Busy is set around the call so Pause and Stop stay disabled until the pause completes.
        /// </summary>
        private async void PauseSalesModeCommandAction()
        {
            SetBusy(true);
            await _presentationService.Pause();
            SetBusy(false);
        }
        #endregion

        #region StopSalesModeCommand

        public DelegateCommand StopSalesModeCommand { get; }

        /// <summary>
        /// Uses the same busy handling as Pause.
        /// </summary>
        private async void StopSalesModeCommandAction()
        {
            SetBusy(true);
            await _presentationService.Stop();
            SetBusy(false);
        }
        #endregion

        private void UpdateCanExecute()
        {
            GoRightCommand.ChangeCanExecute();
            GoLeftCommand.ChangeCanExecute();
        }

        /// <summary>
        /// A left swipe moves forward (GoRight) and a right swipe moves back (GoLeft). Other
        /// directions are ignored.
        /// </summary>
        private void OnGesture(Gesture gesture, object parameter)
        {
            switch (gesture.Direction)
            {
                case Directionality.Left:
                    _presentationService.GoRight();
                    break;

                case Directionality.Right:
                    _presentationService.GoLeft();
                    break;
            }
        }

        private bool _busy;
        private bool _isSideBarVisible;
        private string _portfolioSubtitle;
        private string _portfolioName;
        private readonly object _lockObject = new object();
        /// <summary>
        /// Writes the flag under the lock, then asks Pause and Stop to re-evaluate CanExecute so
        /// they read the new value.
        /// </summary>
        private void SetBusy(bool busy)
        {
            lock (_lockObject)
            {
                _busy = busy;
            }
            PauseSalesModeCommand.ChangeCanExecute();
            StopSalesModeCommand.ChangeCanExecute();
        }
    }

    /// <summary>
    /// Children are added in drawing order: the content container first, then the bottom bar, then
    /// the four buttons on top of the bar.
    /// </summary>
    public class SalesPageFrame : BaseMainView
    {
        private readonly BoxView _bottomBarBox;
        /// <summary>
        /// Holds the cached binding context, which is null when the context is not a
        /// SalesPageViewModel.
        /// </summary>
        private SalesPageViewModel _context;

        private DashboardTileIconButton _exitSalesModeButton;
        private DashboardTileIconButton _goLeftButton;
        private DashboardTileIconButton _goRightButton;
        private DashboardTileIconButton _pauseSalesModeButton;

        public RelativeLayout ContainerStack { get; }

        public SalesPageFrame()
        {
            BackgroundColor = Colors.ColorSalesModeBackground();

            RelativeLayout containerStack = new RelativeLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Colors.BackgroundColor(),
                IsClippedToBounds = true
            };

            ContainerStack = containerStack;
            Children.Add(containerStack);

            BoxView bottomBox = new BoxView()
            {
                BackgroundColor = Colors.ColorSalesModeBottomBar()
            };

            _bottomBarBox = bottomBox;
            Children.Add(_bottomBarBox);

            InitializeSidebar();
        }

        private void InitializeSidebar()
        {
            _exitSalesModeButton = new DashboardTileIconButton
            {
                Icon = SvgImageProvider.StopIconSource,
                BackgroundColor = Colors.ColorSalesModeButtonBackground(),
                TextColor = Colors.SelectedBaseTextColor(),
                LabelsVisible = false,
                AutomationId = "Button_ExitSalesMode",
            };

            _pauseSalesModeButton = new DashboardTileIconButton
            {
                Icon = SvgImageProvider.PauseIconSource,
                BackgroundColor = Colors.ColorSalesModeButtonBackground(),
                TextColor = Colors.SelectedBaseTextColor(),
                LabelsVisible = false,
                AutomationId = "Button_PauseSalesMode",
            };

            _goLeftButton = new DashboardTileIconButton
            {
                Icon = SvgImageProvider.SalesModeBackButtonIconSource,
                BackgroundColor = Colors.ColorSalesModeButtonBackground(),
                TextColor = Colors.SelectedBaseTextColor(),
                LabelsVisible = false,
                AutomationId = "Button_GoLeftSalesMode",
            };

            _goRightButton = new DashboardTileIconButton
            {
                Icon = SvgImageProvider.SalesModeNextButtonIconSource,
                BackgroundColor = Colors.ColorSalesModeButtonBackground(),
                TextColor = Colors.SelectedBaseTextColor(),
                LabelsVisible = false,
                AutomationId = "Button_GoRightSalesMode",
            };

            Children.Add(_exitSalesModeButton);
            Children.Add(_pauseSalesModeButton);
            Children.Add(_goLeftButton);
            Children.Add(_goRightButton);
        }


        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Any other kind of context leaves the button texts and commands unchanged.
            _context = BindingContext as SalesPageViewModel;

            if (_context == null) return;

            _exitSalesModeButton.Text = "SalesMode_Exit".Localize();
            _pauseSalesModeButton.Text = "SalesMode_Pause".Localize();
            _goLeftButton.Text = "SalesMode_GoBack".Localize();
            _goRightButton.Text = "SalesMode_Forward".Localize();

            _exitSalesModeButton.Command = _context.StopSalesModeCommand;
            _pauseSalesModeButton.Command = _context.PauseSalesModeCommand;
            _goLeftButton.Command = _context.GoLeftCommand;
            _goRightButton.Command = _context.GoRightCommand;
        }

        protected override Size OnGoodLayout(
            double width,
            double height,
            bool shouldLayout,
            MeasureConstraint measureConstraint)
        {
            try
            {
                // Infinite sizes are rejected because the bar and the buttons are placed from the
                // full width and height.
                if (double.IsPositiveInfinity(width) || double.IsPositiveInfinity(height))
                {
                    throw new Exception("width or height is infinity");
                }
                AppConstants.SetScreenSize(width, height);
                // The height returned by the base layout is used as the top offset of the content
                // area.
                Size minimumRequiredSize = base.OnGoodLayout(width, height, shouldLayout, measureConstraint);
                int absPosLeft = 0;
                double absPosTop = minimumRequiredSize.Height;

                double itemSize = AppConstants.ButtonSize;

                // Content fills the space between that offset and the bottom bar, which is one
                // ButtonSize tall. Example: height 800, base height 40 and ButtonSize 60 give
                // content at y 40 with height 700, and the bar at y 740.
                ContainerStack.Layout(new Rectangle(absPosLeft, absPosTop, width, height - absPosTop - itemSize));

                absPosTop += ContainerStack.Height;
                _bottomBarBox.Layout(new Rectangle(absPosLeft, absPosTop, width, itemSize));

                double absPosLeft2 = 0;
                // Exit and Pause sit side by side at the left end of the bar, each ButtonSize
                // square. Pause starts where Exit's laid-out width ends.
                _exitSalesModeButton.Layout(GetBounds(absPosLeft2, absPosTop, itemSize, itemSize));
                absPosLeft2 += _exitSalesModeButton.Width;
                _pauseSalesModeButton.Layout(GetBounds(absPosLeft2, absPosTop, itemSize, itemSize));

                // Back and Forward are aligned to the right. Example: with width 1000 and
                // ButtonSize 60, and each button taking its full size, Back starts at x 880 and
                // Forward at x 940.
                absPosLeft2 = width - (itemSize * 2);
                _goLeftButton.Layout(GetBounds(absPosLeft2, absPosTop, itemSize, itemSize));
                absPosLeft2 += _goLeftButton.Width;
                _goRightButton.Layout(GetBounds(absPosLeft2, absPosTop, itemSize, itemSize));


                // Reports the full size it was given, not a measured size.
                return new Size(width, height);
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}

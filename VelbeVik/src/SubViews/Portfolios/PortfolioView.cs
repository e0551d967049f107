/*
 * Shows a portfolio's top-level contents in a PortfolioFooterContainer with a bottom button: a
 * loading overlay, a drag-and-drop list, an activity indicator and an empty-state placeholder.
 * Binding wires the view model's commands and refresh event, and the first binding schedules a
 * short delayed UpdateContent. UpdateContent chooses between the list and the placeholder, stops
 * the indicator once items exist, and hides and then removes the loading overlay. LayoutChildren
 * sizes the overlay and, on Android, centers the indicator vertically.
 */
using System.Threading.Tasks;
using VelbeVik.Controls.Headers;
using VelbeVik.Services.Network;
using VelbeVik.Services.TaskManager;
using static VelbeVik.SubViews.InitialLoad.Views.LoadingContentView;
using Xamarin.Forms;
using Xamarin.Essentials;
using VelbeVik.Services.Language;
using System.Collections.Generic;
using System.Linq;

namespace VelbeVik.SubViews.Portfolios
{
    public class PortfolioView : SortableView<PortfolioViewModel>
    {
        /// <summary>
        /// Cleared after the first binding to a portfolio view model, so the delayed initial
        /// refresh is scheduled only once.
        /// </summary>
        private bool _firstView = true;
        /// <summary>
        /// Fixed indicator height on Android, also used to center the indicator in LayoutChildren.
        /// </summary>
        private const double _androidActivityIndicatorSize = 50;

        private PortfolioFooterContainer _mainLayout;
        private Controls.DragAndDropListView _itemsList;
        private PortfolioViewModel _context;
        private PortfolioEmptyPlaceholder _placeholder;
        private PortfolioBottomButton _bottomButton;
        private ActivityIndicator _activityIndicator;

        private LoadingContentLayout _loadingContentLayout;

        private string _currentlyEditedPortfolioTitle;

        protected override void AddContent()
        {
            base.AddContent();

            _mainLayout = new PortfolioFooterContainer();
            Content = _mainLayout;

            _loadingContentLayout = new LoadingContentLayout();
            // The loading overlay is never shown on Android; on other platforms it starts visible
            // and covers the view until the first refresh.
            _loadingContentLayout.IsVisible = DeviceInfo.Platform != DevicePlatform.Android;
            // Added first, so the footer container treats the overlay as its stretched child until
            // it is removed, after which the list takes that role.
            _mainLayout.Children.Add(_loadingContentLayout);

            _itemsList = new Controls.DragAndDropListView(ListViewCachingStrategy.RecycleElement)
            {
                BackgroundColor = Colors.BackgroundColor(),
                HasUnevenRows = true,
                Header = new DummyHeader(),
                Footer = new DummyHeader(),
                SeparatorColor = Color.Transparent,
                SeparatorVisibility = SeparatorVisibility.Default
            };
            _mainLayout.Children.Add(_itemsList);

            // The indicator starts spinning and stays until UpdateContent finds items or an empty
            // portfolio.
            _activityIndicator = new ActivityIndicator
            {
                IsRunning = true,
                IsVisible = true,
                Margin = new Thickness(AppConstants.ContentMargin, AppConstants.StandardSpace, AppConstants.ContentMargin, AppConstants.StandardSpace),
                Color = Colors.ActivityIndicatorColor()
            };
            _mainLayout.Children.Add(_activityIndicator);

            _placeholder = new PortfolioEmptyPlaceholder
            {
                IsVisible = false
            };
            _mainLayout.Children.Add(_placeholder);

            _bottomButton = new PortfolioBottomButton();
            _mainLayout.BottomButton = _bottomButton;
        }

        /// <summary>
        /// Falls back to the localized default title when the view model gives no predefined title.
        /// </summary>
        public override IEnumerable<string> Path => new List<string> { string.IsNullOrEmpty(_currentlyEditedPortfolioTitle) ? "Edit_Portfolio_Title".Localize() : _currentlyEditedPortfolioTitle };

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (!(BindingContext is PortfolioViewModel context))
            {
                // Without a portfolio view model nothing can load, so the overlay is removed on
                // the main thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    _mainLayout.Children.Remove(_loadingContentLayout);
                });
                return;
            }

            _context = context;
            _currentlyEditedPortfolioTitle = context.PredefinedTitle;

            _itemsList.ItemTemplate = new DataTemplate(() => new PortfolioDocumentContextDraggableCell());
            _itemsList.DragDropEnabled = context.IsEditingEnabled;
            _itemsList.ReorderItemsCommand = context.MoveContentCommand;

            _placeholder.Text = context.EmptyMessage;

            // Predefined portfolios hide the bottom button; otherwise its actions go to the view
            // model's commands.
            if (context.IsPredefined)
            {
                _bottomButton.IsVisible = false;
            }
            else
            {
                _bottomButton.AddSubFolderCommand = context.CreateFolderCommand;
                _bottomButton.SwitchToPresentationModeCommand = context.RunSalesModeCommand;
                _bottomButton.PasteCommand = context.PasteCommand;
            }

            context.OnRefresh += (a, b) => { UpdateContent(); };
            // Unsubscribing first keeps the selection handler from being attached twice to the
            // same view model.
            context.SelectionChanged -= OnAnyItemSelectedChanged;
            context.SelectionChanged += OnAnyItemSelectedChanged;

            // _firstView starts true, so this delayed refresh runs on the first binding change,
            // and this branch then sets it to false.
            if (_firstView)
            {
                TaskManager.Run(async () =>
                {
                    // The short delay and the main-thread dispatch run the first UpdateContent
                    // after binding has returned rather than inside it.
                    await Task.Delay(10);
                    Device.BeginInvokeOnMainThread(UpdateContent);
                });  
                _firstView = false;
            }
        }

        private void OnAnyItemSelectedChanged(object sender, System.EventArgs e)
        {
            var context = BindingContext as PortfolioViewModel;
            if (context == null)
            {
                return;
            }

            // Dragging is allowed only while editing is on and no item is selected.
            _itemsList.DragDropEnabled = context.IsEditingEnabled && !context.IsAnySelected;
        }

        private void UpdateContent()
        {
            // Shows the overlay during the update on platforms other than Android.
            if (DeviceInfo.Platform != DevicePlatform.Android)
            {
                _loadingContentLayout.IsVisible = true;
            }

            // An empty portfolio shows the placeholder and stops the indicator.
            if (_context.IsEmpty())
            {
                _itemsList.IsVisible = false;
                _placeholder.IsVisible = true;

                _activityIndicator.IsRunning = false;
                _activityIndicator.IsVisible = false;
            }
            else
            {
                _itemsList.ItemsSource = _context.Items;
                // The indicator keeps running while Items is null or has no elements, even though
                // the list is shown.
                if (_context.Items?.Any() == true)
                {
                    _activityIndicator.IsRunning = false;
                    _activityIndicator.IsVisible = false;
                }

                _placeholder.IsVisible = false;
                _itemsList.IsVisible = true;
            }

            // The overlay is hidden right away and taken out of Children on a later main-thread
            // pass.
            _loadingContentLayout.IsVisible = false;
            
            Device.BeginInvokeOnMainThread(() =>
            {
                _mainLayout.Children.Remove(_loadingContentLayout);
            });

            // Invalidating and forcing layout re-run LayoutChildren so the new visibility takes
            // effect.
            this.InvalidateLayout();
            ForceLayout();
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // A visible overlay fills the whole view, and a hidden one is given an empty
            // rectangle.
            if (_loadingContentLayout.IsVisible)
            {
                _loadingContentLayout.Layout(new Rectangle(0, 0, width, height));
            }
            else
            {
                _loadingContentLayout.Layout(new Rectangle(0, 0, 0, 0));
            }

            if (Device.RuntimePlatform == Device.Android)
            {
                // Example: a height of 800 gives a top margin of (800 - 50) / 2 = 375, which
                // centers the 50-high indicator.
                _activityIndicator.Margin = new Thickness(AppConstants.ContentMargin, (height - _androidActivityIndicatorSize) / 2, AppConstants.ContentMargin, AppConstants.StandardSpace);
                _activityIndicator.HeightRequest = _androidActivityIndicatorSize;
            }
            base.LayoutChildren(x, y, width, height);
        }
    }
}

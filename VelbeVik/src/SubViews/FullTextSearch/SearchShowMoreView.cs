/*
 * Shows one search group's results in a list under a title bar, with a progress bar that replaces
 * both while the first page loads. Binding a SearchShowMoreViewModel connects its item list,
 * scroll request and loading events. When paging is supported, the list stays hidden until
 * SearchItemsLoaded arrives, and after that another page is requested whenever an item beyond 85%
 * of the loaded count appears. The appearing handler and the loading-event handlers share
 * _enableDynamicLoading and _lastItemIndex, so only one load runs at a time. LayoutChildren places
 * all three children by hand according to _isProgressBarVisible.
 */
using System;
using VelbeVik.Base.GenericView;
using VelbeVik.Controls;
using VelbeVik.Controls.Buttons;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Services.Utilities;
using VelbeVik.SubViews.Products;
using Xamarin.Forms;

namespace VelbeVik.SubViews.FullTextSearch
{
    public class SearchShowMoreView: SafeAreaViewBase<SearchShowMoreViewModel>
    {
        private SimpleAbsolute _layout;
        private PositionListView _list;
        private VelbeVik.SubViews.Products.ProductTitleBar _title;
        /// <summary>
        /// Gate for page requests: it closes when a load is requested or starts, and opens again
        /// when LoadingMoreEnded fires.
        /// </summary>
        private bool _enableDynamicLoading;
        /// <summary>
        /// Number of items loaded so far, which is the base of the reload threshold; while it is
        /// zero, no page is requested.
        /// </summary>
        private int _lastItemIndex;
        private DashboardProgressBar _progressBar;
        private DelegateCommand LoadMoreCommand { get; set; }
        private bool _isProgressBarVisible;



        private const double ReloadTreshold = 0.85;

        protected override void AddContent()
        {
            base.AddContent();

            _layout = new SimpleAbsolute();
            Content = _layout;

            _list = new PositionListView(ListViewCachingStrategy.RecycleElement)
            {
                ItemTemplate = new SearchDataTemplateSelector(),
                SeparatorVisibility = SeparatorVisibility.None,
                SeparatorColor = Color.Transparent,
                HasUnevenRows = true,
                IsVisible = true
            };
            _layout.Children.Add(_list);

            _title = new ProductTitleBar(true)
            {
                Margin = () => AppConstants.ContentMargin,
                TopSpacing = () => AppConstants.ContentMargin
            };

            _layout.Children.Add(_title);

            _progressBar = new DashboardProgressBar
            {
                IsActive = false,
                IsUnknown = true,
                IsVisible = false,
                HeightRequest = 8,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };

            _layout.Children.Add(_progressBar);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if(!(BindingContext is SearchShowMoreViewModel vm))
                return;

            _title.Text = vm.SearchGroupName;
            // Resetting to zero blocks page requests until SearchItemsLoaded reports a count for
            // the new binding context.
            _lastItemIndex = 0;
            _list.ItemsSource = vm.ViewItems;
            vm.UpdateScrollPosition += ScrollPositionHandler;
            LoadMoreCommand = vm.LoadMoreCommand;
            _enableDynamicLoading = vm.IsPagingSupported;

            if (vm.IsPagingSupported)
            {
                _list.ItemAppearing += ItemAppearingHandler;
            }

            // Removing the three loading handlers first means that rebinding the same view model
            // does not attach them twice.
            vm.LoadingMoreStarted -= OnLoadingStarted;
            vm.SearchItemsLoaded -= OnSearchItemsLoaded;
            vm.LoadingMoreEnded -= OnLoadingMoreEnded;

            vm.SearchItemsLoaded += OnSearchItemsLoaded;
            vm.LoadingMoreStarted += OnLoadingStarted;
            vm.LoadingMoreEnded += OnLoadingMoreEnded;

            if (vm.IsPagingSupported)
            {
                ShowActivityIndicator();
            }
        }

        private void OnSearchItemsLoaded(object sender, int lastIndex)
        {
            // Hiding the indicator is posted to the main thread because it changes control
            // visibility, while the count is set immediately.
            Device.BeginInvokeOnMainThread(HideActivityIndicator);
            
            _lastItemIndex = lastIndex;
        }

        private void OnLoadingStarted(object sender, EventArgs e)
        {
            _enableDynamicLoading = false;
        }

        private void OnLoadingMoreEnded(object sender, int lastIndex)
        {
            // The reported value is added rather than assigned, so 100 loaded items plus 40 gives
            // a new base of 140.
            _lastItemIndex += lastIndex;
            _enableDynamicLoading = true;
        }

        private void ItemAppearingHandler(object sender, ItemVisibilityEventArgs e)
        {
            if(!(e.Item is SearchMoreViewItem item))
                return;

            if (!_enableDynamicLoading || _lastItemIndex == 0)
                return;

            // With 100 items loaded, the item at index 86 triggers a load because 86 > 85, and
            // closing the gate stops later items from requesting again before LoadingMoreEnded.
            if (item.Index > _lastItemIndex * ReloadTreshold)
            {
                _enableDynamicLoading = false;
                LoadMoreCommand?.Execute(null);
            }
        }

        private void ScrollPositionHandler(object sender, int e)
        {
            // The view scrolls back only when the remembered item is a search row, and it centres
            // that row without animation.
            if (_list?.ScrollPositionItem is SearchViewItem)
            {
                _list.ScrollTo(_list.ScrollPositionItem, ScrollToPosition.Center, false);
            }
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            _layout.Layout(new Rectangle(x, y, width, height));

            // If progress bar is showing
            if (_isProgressBarVisible)
            {
                _title.Layout(GetBounds(0, 0, 0, 0));
                _list.Layout(GetBounds(0, 0, 0, 0));
                // With width 400, height 600 and an 8-unit bar, the bar sits at y 296 and its
                // width is 400 minus two standard spaces.
                _progressBar.Layout(GetBounds(AppConstants.StandardSpace, ((height - _progressBar.HeightRequest) / 2), (width - (2 * AppConstants.StandardSpace)), _progressBar.HeightRequest));
            }
            else
            {
                // The title gets its measured height at the top, and the list fills the remaining
                // height below it.
                var titleSize = _title.Measure(width, height).Request;

                _title.Layout(GetBounds(0, 0, titleSize.Width, titleSize.Height));
                _list.Layout(GetBounds(0, titleSize.Height, width, height - titleSize.Height));
                _progressBar.Layout(GetBounds(0, 0, 0, 0));
            }
        }

        // Should be called Before search results shown
        private void ShowActivityIndicator()
        {
            _isProgressBarVisible = true;
            _progressBar.IsVisible = true;
            _progressBar.IsActive = true;
            _list.IsVisible = false;
            _title.IsVisible = false;
        }

        // After search results loaded
        private void HideActivityIndicator()
        {
            _isProgressBarVisible = false;
            _progressBar.IsVisible = false;
            _progressBar.IsActive = false;
            _list.IsVisible = true;
            _title.IsVisible = true;
        }
    }
}

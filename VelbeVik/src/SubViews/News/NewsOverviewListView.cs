/*
 * Shows a paged list of news items for one or more selected sections, along with the view model
 * that gathers those items and the next/previous button pair. NewsOverviewListViewModel filters
 * the news service's items by section and raises ReloadItemsSource on the main thread. The view
 * subscribes through OnBindingContextChanged, copies the items, resets to page 0 and binds a slice
 * of at most 20 items to the grid. The paging commands shift that slice, and _lockObject guards
 * the page number and the list that the reload and paging paths share. Button enabled states are
 * refreshed after every reload and page change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelbeVik.Base.GenericView;
using VelbeVik.Base.GenericViewModel;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Controls.Dashboard;
using VelbeVik.Controls.Other;
using VelbeVik.Services.Language;
using VelbeVik.Services.Utilities;
using VelbeVik.SubViews.Base;
using VelbeVik.SubViews.StickyHeader;
using DRAVEVIO.DRASALIN.Common.Gateways;
using Xamarin.Forms;

namespace VelbeVik.SubViews.News
{
	public class NewsOverviewListView : BindableContextBase<NewsOverviewListViewModel>, IStickyHeaderContent
	{
	    /// <summary>
	    /// Page size used both to slice _newsInfo and to decide whether the navigation buttons are
	    /// shown at all; with 20, a list of 20 items fits on one page and 21 needs two.
	    /// </summary>
	    private const int NewsCountPerPage = 20;

        private NewsOverviewListViewModel _context;
        /// <summary>
        /// Single-element path built from the bound view model's title; it assumes BindingContext
        /// is a NewsOverviewListViewModel.
        /// </summary>
        public override IEnumerable<string> Path => new[] { ((NewsOverviewListViewModel)BindingContext).Title };

        public ScrollView Scroller { get; }

	    public BasicDynamicLayout ScrollerStack { get; set; }

	    private readonly NewsGridItemView _newsGridItemView;

	    private readonly NewsOverviewListViewNavigationButtons _navigationButtons;

        private readonly PlaceholderControl _placeholder;

	    /// <summary>
	    /// Local copy of the view model's items, so paging works on a stable list even when the
	    /// view model replaces NewsInfo; null until the first load.
	    /// </summary>
	    private List<NewsContentPO> _newsInfo;
        /// <summary>
        /// Zero-based index of the page bound to the grid; page n shows items n*20 up to n*20+19.
        /// </summary>
        private int _currentPageNumber;
	    /// <summary>
	    /// Set while a page change is scrolling and rebinding, so taps arriving in that window are
	    /// ignored instead of moving two pages.
	    /// </summary>
	    private bool _isBusy;
	    private readonly object _lockObject = new object();

		/// <summary>
		/// Builds the stack in the order grid, navigation buttons, placeholder; LoadNewsGridSource
		/// later toggles their visibility and may remove or re-append the buttons.
		/// </summary>
		public NewsOverviewListView()
		{
            Scroller = ScrollerBase;

            ScrollerStack = ScrollerStackBase;

            ScrollerBase.Content = ScrollerStackBase;

		    _newsGridItemView = new NewsGridItemView
		    {
                Center = true
		    };
		    ScrollerStackBase.Children.Add(_newsGridItemView);

		    _navigationButtons = new NewsOverviewListViewNavigationButtons
		    {
		        NextPageButtonCommand = new DelegateCommand(async () => { await NextPageAction();}, CanExecuteNextPageAction),
		        PreviousPageButtonCommand = new DelegateCommand(async () => { await PreviousPageAction();}, CanExecutePreviousPageAction)
		    };
		    ScrollerStackBase.Children.Add(_navigationButtons);

		    _placeholder = new PlaceholderControl { Text = "NewsOverview_NoNews".Localize() };
		    ScrollerStackBase.Children.Add(_placeholder);
		}

	    /// <summary>
	    /// True while another page starts before the end of the list. With 45 items on page 1,
	    /// (1+1)*20 = 40 &lt; 45, so Next is enabled; on page 2, 60 &lt; 45 fails. If _newsInfo is
	    /// null, the lifted comparison yields false.
	    /// </summary>
	    private bool CanExecuteNextPageAction() => (_currentPageNumber + 1) * NewsCountPerPage < _newsInfo?.Count;

	    private async Task NextPageAction()
	    {
	        if (_isBusy) return;
	        _isBusy = true;
	        // Scrolls back to the top before swapping content, so the new page is not shown at the
	        // old offset.
	        await ScrollerBase.ScrollToAsync(ScrollerStack, ScrollToPosition.Start, true);
	        ScrollerBase.ScrollPosition = 0;
	        lock (_lockObject)
	        {
	            _currentPageNumber++;
	            // The slice starts at page*20 and takes 20 items, or only the remainder on the
	            // last page: with 45 items, page 2 starts at 40, and since 60 > 45 it takes 45 -
	            // 40 = 5.
	            _newsGridItemView.BindingContext =
	                _newsInfo.GetRange(_currentPageNumber * NewsCountPerPage, _currentPageNumber * NewsCountPerPage + NewsCountPerPage > _newsInfo.Count ?
                    _newsInfo.Count - _currentPageNumber * NewsCountPerPage : NewsCountPerPage);
                ScrollerStack.MakeDirty();
            }
            // Re-evaluates both commands' CanExecute against the new page number so Previous and
            // Next enable or disable to match.
            RefreshNavigationCommands();
	        _isBusy = false;
	    }

	    /// <summary>
	    /// Any page after the first has a previous one.
	    /// </summary>
	    private bool CanExecutePreviousPageAction() => _currentPageNumber >= 1;

	    private async Task PreviousPageAction()
	    {
	        if (_isBusy) return;
	        _isBusy = true;
	        await ScrollerBase.ScrollToAsync(ScrollerStack, ScrollToPosition.Start, true);
	        ScrollerBase.ScrollPosition = 0;
	        lock (_lockObject)
	        {
	            // Mirrors NextPageAction; stepping back always lands on a full page of 20, because
	            // only the last page can be short.
	            _currentPageNumber--;
	            _newsGridItemView.BindingContext =
	                _newsInfo.GetRange(_currentPageNumber * NewsCountPerPage, _currentPageNumber * NewsCountPerPage + NewsCountPerPage > _newsInfo.Count ?
                    _newsInfo.Count - _currentPageNumber * NewsCountPerPage : NewsCountPerPage);
                ScrollerStack.MakeDirty();
	        }
	        RefreshNavigationCommands();
	        _isBusy = false;
	    }

	    /// <summary>
	    /// ChangeCanExecute is posted to the main thread so the buttons' enabled state is updated
	    /// there, whichever thread calls this.
	    /// </summary>
	    private void RefreshNavigationCommands()
	    {
	        Device.BeginInvokeOnMainThread(() =>
	        {
	            _navigationButtons.PreviousPageButtonCommand.ChangeCanExecute();
	            _navigationButtons.NextPageButtonCommand.ChangeCanExecute();
	        });
	    }

	    /// <summary>
	    /// Detaches from the previous view model before attaching to the new one, so a replaced
	    /// context no longer drives this view; a null or non-matching context leaves the view
	    /// unsubscribed and its content unchanged.
	    /// </summary>
	    protected override void OnBindingContextChanged()
		{
		    if (_context != null)
		    {
		        _context.ReloadItemsSource -= ContextOnReloadItemsSource;
                _context.UpdateScrollPosition -= ContextOnUpdateScrollPosition;
		    }
		    _context = BindingContext as NewsOverviewListViewModel;
		    if (_context == null)
		    {
		        return;
		    }
            _context.ReloadItemsSource += ContextOnReloadItemsSource;
            _context.UpdateScrollPosition += ContextOnUpdateScrollPosition;
            // Loads straight away, because the view model may already hold items before this view
            // subscribes to ReloadItemsSource.
            LoadNewsGridSource();
        }

        /// <summary>
        /// Only re-lays out the stack; the int argument is not used.
        /// </summary>
        private void ContextOnUpdateScrollPosition(object sender, int e)
        {
            ScrollerStack?.MakeDirty();
            ForceLayout();
        }

        private void ContextOnReloadItemsSource(object sender, EventArgs eventArgs) => LoadNewsGridSource();

        /// <summary>
        /// Rebuilds the view from the current context. It resets to page 0, copies the items (an
        /// empty list when NewsInfo is null), chooses between placeholder and grid, and binds the
        /// first page. With no context, only the page number and the empty list are set.
        /// </summary>
        private void LoadNewsGridSource()
	    {
	        lock (_lockObject)
	        {
	            _currentPageNumber = 0;
	            _newsInfo = new List<NewsContentPO>();
	            if (_context != null)
	            {
	                if (_context.NewsInfo != null)
	                {
	                    _newsInfo = _context.NewsInfo.ToList();
	                }
	                
	                // Called as the new list takes effect, so Previous disables (page is 0) and
	                // Next reflects the new count.
	                RefreshNavigationCommands();
	                
	                if (!_newsInfo.Any())
	                {
	                    _placeholder.IsVisible = true;
	                    _newsGridItemView.IsVisible = false;
	                    _navigationButtons.IsVisible = false;
	                }
	                else
	                {
	                    _placeholder.IsVisible = false;
	                    _newsGridItemView.IsVisible = true;
	                    _navigationButtons.IsVisible = true;
	                    
	                    // Buttons stay in the stack only when there is more than one page: 20
	                    // items removes them and 21 adds them back. Re-adding appends them after
	                    // the placeholder, not between grid and placeholder.
	                    if (_newsInfo.Count <= NewsCountPerPage && ScrollerStackBase.Children.Contains(_navigationButtons))
	                    {
	                        ScrollerStackBase.Children.Remove(_navigationButtons);
	                    }
	                    else if (_newsInfo.Count > NewsCountPerPage && !ScrollerStackBase.Children.Contains(_navigationButtons))
	                    {
	                        ScrollerStackBase.Children.Add(_navigationButtons);
	                    }
	                }
	                // The first page holds at most 20 items; an empty list gives GetRange(0, 0),
	                // an empty slice.
	                _newsGridItemView.BindingContext = _newsInfo.GetRange(0, NewsCountPerPage > _newsInfo.Count ? _newsInfo.Count : NewsCountPerPage);
	            }
	        }
	    }

	    public void RefreshView()
	    {
	    }
	}

    /// <summary>
    /// Supplies the list view with the news items of the sections passed on navigation and tells it
    /// to reload when the sections or the service's news list change.
    /// </summary>
    public class NewsOverviewListViewModel : ViewModelBase, INavigable, IBackable
    {
        protected readonly Navigator.INavigator Navigator;

        private readonly VmServices.News.INewsService _newsService;

        public IEnumerable<NewsContentPO> NewsInfo { get; private set; }

        public event EventHandler ReloadItemsSource;

        /// <summary>
        /// Subscribes to the news service for the life of the view model; OnViewRemoved removes the
        /// handler.
        /// </summary>
        public NewsOverviewListViewModel(Navigator.INavigator navigator, VmServices.News.INewsService newsService)
        {
            Navigator = navigator;

            _newsService = newsService;
            _newsService.NewsListChanged += NewsServiceOnNewsListChanged;
        }

	    private List<StickyHeaderViewModelBase.Section> _sections;
        public string Title { get; private set; }

        public override void OnViewRemoved()
        {
            base.OnViewRemoved();
            _newsService.NewsListChanged -= NewsServiceOnNewsListChanged;
        }

        private void NewsServiceOnNewsListChanged(object sender, EventArgs eventArgs)
        {
            LoadContent();
        }

        /// <summary>
        /// On back navigation it only asks the view to re-lay out through the scroll-position
        /// event; items are not reloaded.
        /// </summary>
        public virtual Task OnBackAsync()
        {
            RaiseUpdateScrollPosition();
            return Task.FromResult(true);
        }

        /// <summary>
        /// Accepts only a List of sections; any other parameter returns false and leaves title,
        /// sections and items untouched.
        /// </summary>
        public Task OnNavigatedTo(object parameter)
        {
            if (!(parameter is List<StickyHeaderViewModelBase.Section> sections)) return Task.FromResult(false);
            
            Title = string.Empty;
            _sections = sections;
            LoadContent();

            // Records the selection in Google Analytics as the section titles joined with ", ".
            GoogleAnalyticsGateway.TrackAction(DRAVEVIO.DRASALIN.Common.Utilities.GoogleAnalytics.Actions.NewsSelected, string.Join(", ", sections.Select(x => x.Title).ToArray()));
            
            return Task.FromResult(true);
        }

	    /// <summary>
	    /// Collects items section by section in the order given, appending each section's matches,
	    /// so an item matching more than one section appears once per match. With no sections,
	    /// NewsInfo becomes empty and Title keeps its value.
	    /// </summary>
	    private void LoadContent()
	    {
	        var newsInfo = new List<NewsContentPO>();
	        if (_sections != null && _sections.Any())
	        {
	            Title = string.Empty;
	            var fullNewsInfo = _newsService.GetNewsInfo();
	            foreach (var section in _sections)
                {
                    // Each section adds a leading space to Title, so sections A and B give " A B".
                    Title += " " + section.Title;
                    // The "NEW&^@" key, which NewsOverviewViewModel also gives its last-update
                    // entry, selects items from the last update instead of a category.
                    if (section.Element.ContentItem.Key == "NEW&^@")
                    {
                        newsInfo.AddRange(fullNewsInfo.NewsItems.Where(newsItem => newsItem.Item.IsFromTheLastUpdate));
                    }
                    else
                    {
                        newsInfo.AddRange(fullNewsInfo.NewsItems.Where(newsItem => newsItem.Item.CategoryId == section.Element.ContentItem.Key));
                    }
                }
            }
            NewsInfo = newsInfo;
            
            // Raised on the main thread with null arguments; the list view handles it by reloading
            // its grid.
            Device.BeginInvokeOnMainThread(() => { ReloadItemsSource?.Invoke(this, null);});
        }

        public Task OnNavigatedFrom()
	    {
	        return Task.FromResult(true);
	    }
    }

    /// <summary>
    /// Lays out the Previous and Next buttons side by side and centred, each in an equal-sized
    /// rectangle.
    /// </summary>
    public class NewsOverviewListViewNavigationButtons : EmptyTileButton
    {
        private readonly Controls.BasicControls.TileButton2 _nextPageButton;

        public DelegateCommand NextPageButtonCommand
        {
            get => _nextPageButton.Command;
            set => _nextPageButton.Command = value;
        }

        private readonly Controls.BasicControls.TileButton2 _previousPageButton;

        public DelegateCommand PreviousPageButtonCommand
        {
            get => _previousPageButton.Command;
            set => _previousPageButton.Command = value;
        }

        public NewsOverviewListViewNavigationButtons()
        {
            _nextPageButton = new Controls.BasicControls.TileButton2
            {
	            Text = "Next_Page".Localize(),
	            WrapText = false,
                FontStyle = Utilities.FontStyleProvider.FSCarouselStandardText,
                Kind = Controls.BasicControls.TileButton2.TileButtonStyle.WireFrame,
	            AutomationId = "NewsOverviewNext"
            };

            Children.Add(_nextPageButton);

            _previousPageButton = new Controls.BasicControls.TileButton2
            {
	            Text = "Previous_Page".Localize(),
	            WrapText = false,
                FontStyle = Utilities.FontStyleProvider.FSCarouselStandardText,
                Kind = Controls.BasicControls.TileButton2.TileButtonStyle.WireFrame,
	            AutomationId = "NewsOverviewPrevious"
            };

            Children.Add(_previousPageButton);
        }

        /// <summary>
        /// Measures both buttons at half the width, uses the larger width and height for both, and
        /// places them mirrored around the centre with a ContentMargin gap. With width 400, margin
        /// 10 and both buttons measured 120 wide, Previous starts at 200 - 120 - 5 = 75 and Next at
        /// 205. The returned height adds one margin to the button height.
        /// </summary>
        protected override Size OnGoodLayout(
            double width, 
            double height, 
            bool shouldLayout,
            Utilities.Layout.MeasureConstraint measureConstraint)
        {
            double padding = AppConstants.ContentMargin;

            var sizeNextButton = _nextPageButton.GoodMeasure(width / 2, double.PositiveInfinity, Utilities.Layout.MeasureConstraint.Width);
            var sizePreviousButton = _previousPageButton.GoodMeasure(width / 2, double.PositiveInfinity, Utilities.Layout.MeasureConstraint.Width);
          
            var buttonHeight = sizeNextButton.Height > sizePreviousButton.Height ? sizeNextButton.Height : sizePreviousButton.Height;
            var buttonWidth = sizeNextButton.Width > sizePreviousButton.Width ? sizeNextButton.Width : sizePreviousButton.Width;

            _previousPageButton.Layout(new Rectangle(width / 2 - sizePreviousButton.Width - padding / 2, 0, buttonWidth, buttonHeight));
            _nextPageButton.Layout(new Rectangle(width / 2 + padding / 2, 0, buttonWidth, buttonHeight));
            
            return new Size(width, buttonHeight + padding);
        }
    }
}

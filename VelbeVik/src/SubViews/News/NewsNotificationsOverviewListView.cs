/*
 * Shows a bound view model's news list in a grid, twenty items per page, with previous/next
 * buttons and a placeholder for an empty list. OnBindingContextChanged copies the news into a
 * local list, resets to the first page and decides which controls are visible. The two page
 * actions then slice that list and rebind the grid. Each page change recomputes both commands'
 * enabled state on the main thread and scrolls back to the top. Scroller and ScrollerStack expose
 * the base scroller and its stack to the sticky header.
 */
using System.Collections.Generic;
using System.Linq;
using VelbeVik.Base.GenericView;
using VelbeVik.Controls.Dashboard;
using VelbeVik.Controls.Other;
using VelbeVik.Services.Language;
using VelbeVik.Services.Utilities;
using VelbeVik.SubViews.Base;
using VelbeVik.Utilities.Layout;
using VelbeVik.VmServices.News;
using Xamarin.Forms;

namespace VelbeVik.SubViews.News
{
    // ReSharper disable once RedundantExtendsListEntry
    public class NewsNotificationsOverviewListView : BindableContextBase<NewsNotificationsOverviewListViewModel>, StickyHeader.IStickyHeaderContent
    {
        /// <summary>
        /// Page size used by every slice of _newsInfo and by the next-page check.
        /// </summary>
        private const int NewsCountPerPage = 20;
        private readonly NewsNotificationsGridItemView _newsGridItemView;
        private readonly DelegateCommand _nextPageButtonCommand;
        private readonly DelegateCommand _previousPageButtonCommand;

        // Bottom navigation
        private readonly NewsOverviewListViewNavigationButtons _navigationButtons;

        private readonly PlaceholderControl _placeholder;
        /// <summary>
        /// Guards the page index change and the grid rebinding in both page actions.
        /// </summary>
        private readonly object _lockObject = new object();

        /// <summary>
        /// Local copy of the bound view model's news, replaced on each binding context change; null
        /// until a view model has been bound.
        /// </summary>
        private List<NewsContentPO> _newsInfo;
        /// <summary>
        /// Zero-based index of the page shown in the grid.
        /// </summary>
        private int _currentPageNumber;

        /// <summary>
        /// Set while a page action runs, so a second tap arriving in the meantime returns at once.
        /// </summary>
        private bool _isBusy;

        public NewsNotificationsOverviewListView()
        {
            // The stack starts as grid, navigation buttons, placeholder; OnBindingContextChanged
            // may remove the buttons and re-add them, which puts them after the placeholder.
            Scroller = ScrollerBase;
            ScrollerStack = ScrollerStackBase;
            ScrollerBase.Content = ScrollerStackBase;

            _newsGridItemView = new NewsNotificationsGridItemView
            {
                Center = true
            };
            ScrollerStackBase.Children.Add(_newsGridItemView);

            _nextPageButtonCommand = new DelegateCommand(NextPageAction, CanExecuteNextPageAction);
            _previousPageButtonCommand = new DelegateCommand(PreviousPageAction, CanExecutePreviousPageAction);
            _navigationButtons = new NewsOverviewListViewNavigationButtons
            {
                NextPageButtonCommand = _nextPageButtonCommand,
                PreviousPageButtonCommand = _previousPageButtonCommand
            };
            ScrollerStackBase.Children.Add(_navigationButtons);

            _placeholder = new PlaceholderControl
            {
                Text = "NewsNotifications_NoNews".Localize()
            };
            ScrollerStackBase.Children.Add(_placeholder);
        }

        // ReSharper disable once UnusedMember.Local - Due to DelegateCommand
        private bool CanExecuteNextPageAction()
        {
            // Next is possible while a later page still starts inside the list, e.g. with 45
            // items: page 0 gives 20 < 45, page 1 gives 40 < 45, page 2 gives 60 < 45, which is
            // false; with no list the lifted comparison is false.
            return (_currentPageNumber + 1) * NewsCountPerPage < _newsInfo?.Count;
        }

        // ReSharper disable once UnusedMember.Local - Due to DelegateCommand
        private void NextPageAction()
        {
            // Returns straight away when a page change is already running.
            if (_isBusy)
            {
                return;
            }

            _isBusy = true;
            lock (_lockObject)
            {
                _currentPageNumber++;
                // The slice starts at page × 20 and takes 20 items or whatever remains, e.g. page
                // 2 of 45 items starts at 40 and takes 45 − 40 = 5.
                _newsGridItemView.BindingContext = _newsInfo.GetRange(_currentPageNumber * NewsCountPerPage, _currentPageNumber * NewsCountPerPage + NewsCountPerPage > _newsInfo.Count ? _newsInfo.Count - _currentPageNumber * NewsCountPerPage : NewsCountPerPage);
                RefreshNavigationCommands();
                ScrollerStack.MakeDirty();
                // Brings the reader back to the top of the new page.
                ScrollerBase.ScrollToAsync(0, 1, true);
                ScrollerBase.ScrollPosition = 0;
            }

            _isBusy = false;
        }

        // ReSharper disable once UnusedMember.Local - Due to DelegateCommand
        private bool CanExecutePreviousPageAction()
        {
            // Enabled from the second page (index 1) onward.
            return _currentPageNumber >= 1;
        }

        // ReSharper disable once UnusedMember.Local - Due to DelegateCommand
        private void PreviousPageAction()
        {
            if (_isBusy)
            {
                return;
            }

            _isBusy = true;
            lock (_lockObject)
            {
                _currentPageNumber--;
                // Going back always lands on a full earlier page, e.g. from page 2 of 45 items to
                // page 1, which slices 20 items starting at 20.
                _newsGridItemView.BindingContext = _newsInfo.GetRange(_currentPageNumber * NewsCountPerPage, _currentPageNumber * NewsCountPerPage + NewsCountPerPage > _newsInfo.Count ? _newsInfo.Count - _currentPageNumber * NewsCountPerPage : NewsCountPerPage);
                RefreshNavigationCommands();
                ScrollerStack.MakeDirty();
                ScrollerBase.ScrollToAsync(0, 1, true);
                ScrollerBase.ScrollPosition = 0;
            }

            _isBusy = false;
        }

        private void RefreshNavigationCommands()
        {
            // ChangeCanExecute is raised on the main thread so the bound buttons re-query their
            // enabled state there.
            Device.BeginInvokeOnMainThread(() =>
            {
                _previousPageButtonCommand.ChangeCanExecute();
                _nextPageButtonCommand.ChangeCanExecute();
            });
        }

        /// <summary>
        /// The breadcrumb path is the bound view model's title alone.
        /// </summary>
        public override IEnumerable<string> Path => new[] { ((NewsNotificationsOverviewListViewModel)BindingContext).Title };

        public ScrollView Scroller { get; }

        public BasicDynamicLayout ScrollerStack { get; set; }

        public void RefreshView()
        {
            // Clears the grid; the next binding context change or page action fills it again.
            _newsGridItemView.BindingContext = null;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            var viewModel = BindingContext as NewsNotificationsOverviewListViewModel;
            if (viewModel == null)
            {
                return;
            }

            // Each newly bound view model starts on the first page.
            _currentPageNumber = 0;

            // Starts from an empty list so the count checks below never meet null.
            _newsInfo = new List<NewsContentPO>();
            if (viewModel.NewsInfo != null)
            {
                _newsInfo = viewModel.NewsInfo.ToList();
            }

            // Recomputes the commands for page 0, which disables Previous.
            RefreshNavigationCommands();
            // With no news, only the placeholder stays visible.
            if (!_newsInfo.Any())
            {
                _placeholder.IsVisible = true;
                _newsGridItemView.IsVisible = false;
                _navigationButtons.IsVisible = false;
                return;
            }

            _placeholder.IsVisible = false;
            _newsGridItemView.IsVisible = true;
            _navigationButtons.IsVisible = true;

            // The buttons stay in the stack only when there are more than 20 items, i.e. more than
            // one page.
            if (_newsInfo.Count <= NewsCountPerPage &&
                ScrollerStackBase.Children.Contains(_navigationButtons))
            {
                ScrollerStackBase.Children.Remove(_navigationButtons);
            }
            else if (_newsInfo.Count > NewsCountPerPage &&
                     !ScrollerStackBase.Children.Contains(_navigationButtons))
            {
                ScrollerStackBase.Children.Add(_navigationButtons);
            }

            // First page: up to 20 items, e.g. 7 items gives GetRange(0, 7).
            _newsGridItemView.BindingContext = _newsInfo.GetRange(0, NewsCountPerPage > _newsInfo.Count ? _newsInfo.Count : NewsCountPerPage);
        }
    }
}

/*
 * Header cell for a group of search results. It shows the group name, followed by its count in
 * parentheses when a count exists. Tapping the header or its show-more button runs one shared
 * command; that command relays to the group's ItemClickCommand and is enabled only while
 * CanSearchMore is true. For downloadable groups, CountChanged refreshes the text, and
 * DownloadDone refreshes the enabled state, the button's visibility and the cell size.
 */
using System;
using VelbeVik.Base.GenericCell;
using VelbeVik.Services.Utilities;
using VelbeVik.VmServices.Search;
using Xamarin.Forms;

namespace VelbeVik.SubViews.FullTextSearch
{
    public class FullTextSearchCellHeader : ViewCellBase
    {
        private readonly SearchViewCellHeaderButton _viewButton;

        private bool _canSearchMore;

        private readonly DelegateCommand _searchMoreCommand;

        public FullTextSearchCellHeader()
        {
            _searchMoreCommand = new DelegateCommand(SearchMoreAction, () => CanSearchMore);
            _viewButton = new SearchViewCellHeaderButton
            {
                Command = _searchMoreCommand,
                ShowMoreButtonCommand = _searchMoreCommand
            };
            View = _viewButton;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (BindingContext is SearchGroupViewItem viewItem)
            {
                SetButtonText(viewItem.Text, viewItem.Count);
                SearchMoreRelayCommand = viewItem.ItemClickCommand;
                CanSearchMore = viewItem.CanSearchMore;
                // Groups that are not downloadable never show the load-more button.
                _viewButton.IsLoadMoreButtonVisible = false;

                if (viewItem is DownloadableSearchGroupViewItem dsgvi)
                {
                    // Removing the handlers before adding them stops a rebind to the same group
                    // from subscribing twice.
                    dsgvi.CountChanged -= OnCountChanged;
                    dsgvi.DownloadDone -= OnDownloadDone;
                    
                    dsgvi.CountChanged += OnCountChanged;
                    dsgvi.DownloadDone += OnDownloadDone;
                    
                    _viewButton.IsLoadMoreButtonVisible = CanSearchMore;
                }
            }
        }

        private DelegateCommand SearchMoreRelayCommand { get; set; }

        private void SearchMoreAction()
        {
            SearchMoreRelayCommand?.Execute(null);
        }
        
        private void OnCountChanged(object sender, EventArgs e)
        {
            if (BindingContext is DownloadableSearchGroupViewItem viewItem)
            {
                SetButtonText(viewItem.Text, viewItem.Count);
            }
        }
    
        private void OnDownloadDone(object sender, EventArgs e)
        {
            if (BindingContext is DownloadableSearchGroupViewItem viewItem)
            {
                CanSearchMore = viewItem.CanSearchMore;
                _viewButton.IsLoadMoreButtonVisible = CanSearchMore;
                // The load-more button may have appeared or vanished, so the row height is
                // recalculated.
                ForceUpdateSize();
            }
        }
        
        private void SetButtonText(string name, int? count)
        {
            // Example: name "Docs" with count 5 gives "Docs (5)"; a null count gives just "Docs".
            _viewButton.Text = count.HasValue ? $"{name} ({count.Value})" : name;
        }

        private bool CanSearchMore
        {
            get => _canSearchMore;
            set
            {
                _canSearchMore = value;
                // Makes the shared command re-query CanSearchMore, so both the header tap and the
                // show-more button enable or disable together.
                _searchMoreCommand?.ChangeCanExecute();
            }
        }
    }
}

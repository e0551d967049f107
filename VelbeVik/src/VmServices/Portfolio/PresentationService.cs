/*
 * Drives a sales-mode presentation over the selected portfolio's items. The position is an index
 * where -1 is the start slide, 0 to Count-1 show items, and Count shows the end slide. LoadItems
 * fetches items only on a fresh start and otherwise shows the current slide again. GoRight and
 * GoLeft move the index, and ShowContentWithCurrentIndex picks a view by item kind, stepping on in
 * the same direction past items whose document or navigation element is not found. Pause returns
 * to the dashboard but keeps the index and scroll position, Stop resets everything and cleans
 * sales-mode data, and a business stream change resets the index and items.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VelbeVik.Navigator;
using VelbeVik.Services.BusinessStream;
using VelbeVik.Services.Document;
using VelbeVik.Services.Network;
using VelbeVik.Services.Pis;
using VelbeVik.Services.Portfolio;
using VelbeVik.Services.Navigation;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using DRAVEVIO.DRASALIN.CommunicationModel.Enum;

namespace VelbeVik.VmServices.Portfolio
{
    public class PresentationService : IPresentationService
    {
        #region fields

        private readonly INavigator _navigator;
        private readonly IPortfolioService _portfolioService;
        private readonly INetworkManager _networkManager;
        private readonly ILocalDocumentService _localDocumentService;
        private readonly ISubProductService _subProductService;

        /// <summary>
        /// While paused the index is kept, so the next LoadItems shows the current slide again
        /// instead of reloading.
        /// </summary>
        private bool _paused;
        private float _scrollPosition;
        /// <summary>
        /// -1 means the start slide and Items.Count means the end slide.
        /// </summary>
        private int _currentIndex;
        private bool _started;
        /// <summary>
        /// Set for the whole of ShowContentWithCurrentIndex; it blocks GoRight and GoLeft and makes
        /// Pause wait.
        /// </summary>
        private bool _isNavigationBusy = false;

        #endregion

        #region ctor

        public PresentationService()
        {
            _navigator = Resolver.Resolve<INavigator>();
            _portfolioService = Resolver.Resolve<IPortfolioService>();
            _networkManager = Resolver.Resolve<INetworkManager>();
            _localDocumentService = Resolver.Resolve<ILocalDocumentService>();
            _subProductService = Resolver.Resolve<ISubProductService>();

            var businessStreamService = Resolver.Resolve<IBusinessStreamService>();
            // Removing before adding keeps this handler from being attached twice.
            businessStreamService.BusinessStreamChanged -= BusinessStreamServiceOnStreamChanged;
            businessStreamService.BusinessStreamChanged += BusinessStreamServiceOnStreamChanged;

            // Starts at the start-slide position so the first LoadItems fetches the items.
            _currentIndex = -1;
        }

        #endregion

        #region interface implementations

        public IList<PortfolioContentBO> Items { get; private set; }

        public async Task LoadItems()
        {
            // Only a fresh start (index -1, not paused) reloads items; after a pause the current
            // slide is shown moving forward.
            if (_currentIndex == -1 && !_paused)
            {
                Items = _portfolioService.GetPortfolioItemsForSalesMode(_networkManager.DocumentsVisible);
                await ShowSalesModeStartSlide();
            }
            else
            {
                await ShowContentWithCurrentIndex(true);
            }

            _paused = false;
            _started = true;
        }

        public async Task GoRight()
        {
            // Example with 3 items: the index can reach 3, the end slide, because CanGoRight needs
            // the index below 3.
            if (CanGoRight())
            {
                _currentIndex++;
                await ShowContentWithCurrentIndex(true);
            }
        }

        public async Task GoLeft()
        {
            if (CanGoLeft() && _currentIndex >= 0)
            {
                _currentIndex--;
                await ShowContentWithCurrentIndex(false);
            }
        }

        public Action OnPresentationPaused { get; set; }

        /// <summary>
        /// Reports a pause only after the presentation has started.
        /// </summary>
        public bool Paused => _started && _paused;

        public async Task Pause()
        {
            if (_paused)
            {
                return;
            }

            // Polls every 25 ms until a slide change in progress ends, so the pause does not
            // overlap a ShowView.
            while (_isNavigationBusy) { await Task.Delay(25); }
            _paused = true;

            OnPresentationPaused?.Invoke();

            await _navigator.ChangeApplicationMode(PresentationMode.Default);
            await _navigator.GoBackToTheDashboard(true);
        }

        public async Task Stop()
        {
            // Does nothing unless started; this also resets the index to the start slide so the
            // next LoadItems reloads items.
            if (_started)
            {
                _started = false;
                _paused = false;

                _currentIndex = -1;

                await _portfolioService.CleanDataConnectedWithSalesMode();
                await _navigator.ChangeApplicationMode(PresentationMode.Default);
            }
        }

        public async Task Resume()
        {
            // Only switches the application mode; the slide itself is shown again by LoadItems.
            if (CanResume())
            {
                await _navigator.ChangeApplicationMode(PresentationMode.Active);
            }
        }

        /// <summary>
        /// The end slide sits one past the last item, so its index equals the item count.
        /// </summary>
        private int GetLastSlideIndex()
        {
            return Items.Count;
        }
        public bool CanGoRight()
        {
            // False before the first load, while Items is still null.
            return Items != null && _currentIndex < GetLastSlideIndex() && !_isNavigationBusy;
        }

        public bool CanGoLeft()
        {
            return _currentIndex >= 0 && !_isNavigationBusy;
        }

        public bool CanResume()
        {
            return _paused;
        }

        #endregion

        #region private methods
        private async Task ShowSalesModeStartSlide(bool forward = false)
        {
            // Shows the portfolio's name on the start slide; the ?. yields a null name when no
            // portfolio is selected.
            _currentIndex = -1;
            await _navigator.ShowView(NavigationTypeKey.PortfolioHomePage, _portfolioService.GetSelectedPortfolio()?.Name, forward);
        }

        private async Task ShowContentWithCurrentIndex(bool forward)
        {
            _isNavigationBusy = true;
            // moveForward keeps the index direction, while forward is mirrored for right-to-left
            // layouts and only sets the view animation.
            var moveForward = forward;

            if (VelbeVik.AppConstants.IsRightToLeft)
            {
                forward = !forward;
            }

            if (_currentIndex == -1)
            {
                await ShowSalesModeStartSlide(forward);
            }
            else if (_currentIndex == GetLastSlideIndex())
            {
                await _navigator.ShowView(NavigationTypeKey.PresentationEndSlide, forward: forward);
            }
            else if (Items[_currentIndex].IsDocument)
            {
                var documentId = Items[_currentIndex].ContentKey;
                var dravevioDocumentPartId = Items[_currentIndex].DravevioDocumentPartId;
                var doc = _localDocumentService.GetDocument(documentId, dravevioDocumentPartId);

                // When lookup by key and part id finds nothing, the content key is tried as a
                // document GUID.
                if (doc == null && Guid.TryParse(documentId, out var docGuid))
                {
                    doc = _localDocumentService.GetDocumentByGuid(docGuid);
                }

                if (doc == null)
                {
                    // Cleared before stepping on, because GoRight and GoLeft refuse to move while
                    // busy.
                    _isNavigationBusy = false;
                    // The direction passed here is the unmirrored one, so the skip follows the
                    // index direction.
                    await GoToTheNextView(moveForward);
                    return;
                }

                await _navigator.ShowView(NavigationTypeKey.DocumentSinglePage, doc, forward);
            }
            else if (Items[_currentIndex].Type == LinkedItemType.SubProduct)
            {
                // If Restore returns null no view is shown and the index stays on this item,
                // unlike missing documents, which are skipped.
                var subProduct = _subProductService.Restore(Items[_currentIndex].ContentKey);
                if (subProduct != null)
                {
                    await _navigator.ShowView(NavigationTypeKey.SubProduct, subProduct, forward);
                }
            }
            else
            {
                var navigationElement = (NavigationElement)_portfolioService.GetNavigationItem(Items[_currentIndex]);
                if (navigationElement == null)
                {
                    _isNavigationBusy = false;
                    await GoToTheNextView(moveForward);
                    return;
                }

                // List content is shown through the view mapped from its root key instead of
                // through the element itself.
                if (navigationElement.ContentItem.Type == ContentType.List)
                {
                    await _navigator.ShowView(RootElementNames.ToNavigationTypeKey(navigationElement.ContentItem.Key), forward: forward);
                }
                else
                {
                    await _navigator.ShowView(navigationElement, forward);
                }
            }

            _isNavigationBusy = false;
        }

        private async Task GoToTheNextView(bool forward)
        {
            if (forward)
            {
                await GoRight();
            }
            else
            {
                await GoLeft();
            }
        }

        public float GetScrollPosition()
        {
            // A scroll position is reported only while paused; otherwise 0 is returned.
            if (!_paused)
            {
                return 0;
            }
            return _scrollPosition;
        }

        public void SetScrollPosition(float scroll)
        {
            _scrollPosition = scroll;
        }

        /// <summary>
        /// Resets to the fresh-start state, and clearing Items in place means the next LoadItems
        /// fetches them again; _started is not changed.
        /// </summary>
        private void BusinessStreamServiceOnStreamChanged(object sender, EventArgs a)
        {
            _currentIndex = -1;
            _paused = false;
            Items?.Clear();
        }

        #endregion
    }
}

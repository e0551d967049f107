/*
 * Runs a sub-product search screen: once a product identifier arrives on navigation, it downloads
 * the first page of sub-products for the current filter and builds the attribute list from the
 * same response. Picking an attribute fetches its values, and ticking values or typing a keyword
 * updates Filter and calls SearchProducts. SearchProducts waits a short delay, cancels any search
 * still pending and then reloads page 0; LoadMoreSubProducts appends later pages. Filter,
 * SelectedAttribute, the page index and the item lists are shared by all these paths, and views
 * learn of changes through the events. OnNavigatedTo must run first, because both download methods
 * throw while ProductCid is null.
 */
using VelbeVik.Base.GenericViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Pis;
using VelbeVik.Services.TaskManager;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Utilities.Http;
using DRAVEVIO.DRASALIN.Common.Gateways;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using DRAVEVIO.DRASALIN.Common.Utilities;
using DRAVEVIO.DRASALIN.Common.Utilities.GoogleAnalytics;
using VelbeVik.Navigator;
using VelbeVik.VmServices.Pis;
using VelbeVik.Services.Language;
using VelbeVik.Utilities.Messaging.Templates;

namespace VelbeVik.SubViews.Products.SubProduct
{
    public class SubProductFilterViewModel : ViewModelBase, INavigable
    {
        readonly IPisService _subProductService;
        readonly INavigator _navigator;
        /// <summary>
        /// Guards reads and writes of IsDownloadingAttribs, which AttribValueSelectAction checks so
        /// that a value tick is ignored while values are still loading.
        /// </summary>
        readonly object _attribSelectedLock = new object();

        const int SubProductPageSize = 70;
        const int MinSearcherKeywordLen = 2;
        /// <summary>
        /// Debounce delays for SearchProducts: a keyword search waits 400 ms and a value tick 800
        /// ms, and any newer search in that window cancels the pending one.
        /// </summary>
        const double TextSearcherDelayMsec = 400;
        const double AttribFilterDelayMsec = 800;

        int _totalCount = 0;
        SubProductAttributeInfo _selectedAttribute;
        /// <summary>
        /// Stops a second tap from opening another detail view while one open is in progress;
        /// OnNavigatedTo resets it.
        /// </summary>
        bool _hasOpenActionStarted = false;
        CancellationTokenSource _searchTokenSource;
        CancellationTokenSource _attribValuesTokenSource;
        bool _isDownloadingAttribs;

        public SubProductFilterViewModel()
        {
            // All service calls go through this decorator, which wraps the resolved service
            // together with a not-online message.
            _subProductService = new PisServiceErrorDisplayDecorator(Resolver.Resolve<IPisService>(), new NotOnlineMessage());
            _navigator = Resolver.Resolve<INavigator>();
            Filter = new SubProductFilter();
            SelectAttribCommand = new DelegateCommand<SubProductAttributeInfo>(async (attrib) => await AttribSelectAction(attrib));
            // The command can run only while no attribute values are downloading; the
            // IsDownloadingAttribs setter calls ChangeCanExecute whenever the flag flips.
            SelectAttribValueCommand = new DelegateCommand<string>(async (val) => await AttribValueSelectAction(val), _ => !IsDownloadingAttribs);
            UnSelectAttribValueCommand = new DelegateCommand<string>(async (val) => await AttribValueUnSelectAction(val));
            ClearFilterCommand = new DelegateCommand(async () => await ClearFilterAction());
            SearchSubProductCommand = new DelegateCommand(async () => await SearchSubProductAction());
            OpenSubProductDetailCommand = new DelegateCommand<string>(async (subProductId) => await OpenSubProductDetailAction(subProductId));
            LoadMoreSubProductsCommand = new DelegateCommand(async () => await LoadMoreSubProducts());
        }

        /// <summary>
        /// Throws for a parameter that is not a non-blank string. Loading is handed to TaskManager
        /// without being awaited, so the returned task completes before any data arrives.
        /// </summary>
        public Task OnNavigatedTo(object parameter)
        {
            _hasOpenActionStarted = false;
            var productCid = parameter as string;
            if (string.IsNullOrWhiteSpace(productCid))
            {
                throw new ArgumentNullException(nameof(productCid));
            }

            ProductCid = productCid;
            TaskManager.Run(async () => await InitProducts());

            return Task.FromResult(true);
        }

        public DelegateCommand<SubProductAttributeInfo> SelectAttribCommand { get; }
        public DelegateCommand<string> SelectAttribValueCommand { get; }
        public DelegateCommand<string> UnSelectAttribValueCommand { get; }
        public DelegateCommand ClearFilterCommand { get; }
        public DelegateCommand SearchSubProductCommand { get; }
        public DelegateCommand OpenSubProductDetailCommand { get; }
        public DelegateCommand LoadMoreSubProductsCommand { get; }

        public event EventHandler AttributesChanged;
        public event EventHandler AttribValuesChanged;
        public event EventHandler SubProductsChanged;
        public event EventHandler SubProductsChanging;
        public event EventHandler SubProductsLoadStarted;
        public event EventHandler<int> SubProductsLoadEnded;
        public event EventHandler TotalCountChanged;
        public event EventHandler AttribValuesLoading;

        public IList<SubProductFilterAttribViewItem> AttribItems { get; private set; }
        public IList<SubProductFilterAttribValueViewItem> AttribValueItems { get; private set; }
        public ObservableCollection<SubProductListItem> SubProductItems { get; private set; }
        public string KeyWord { get; set; }

        /// <summary>
        /// Stays false until the first download has finished, so an empty list before then does not
        /// count as having no results.
        /// </summary>
        public bool NoProducts => AreProductsInitialized && !SubProductItems.Any();
        public string TotalCountText => "SubProduct_ResultsCountLabel".LocalizePlural(TotalCount);

        private bool AreProductsInitialized { get; set; }
        private int TotalCount
        {
            get => _totalCount;
            set
            {
                _totalCount = value;
                TotalCountChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private string ProductCid { get; set; }

        private SubProductAttributeInfo SelectedAttribute
        {
            get => _selectedAttribute;
            set
            {
                // The comparison is by reference, so assigning the same attribute again leaves the
                // item highlights unchanged; assigning null passes a null code.
                var isSelectedAttribChanged = _selectedAttribute != value;
                _selectedAttribute = value;
                if (isSelectedAttribChanged)
                {
                    SelectAttribItems(_selectedAttribute?.Code);
                }
            }
        }

        private SubProductFilter Filter { get; }
        private int SubProductPageIndex { get; set; }

        private bool IsDownloadingAttribs
        {
            get => _isDownloadingAttribs;
            set
            {
                bool oldVal = _isDownloadingAttribs;
                _isDownloadingAttribs = value;
                if (oldVal != _isDownloadingAttribs)
                    SelectAttribValueCommand.ChangeCanExecute();
            }
        }

        private async Task AttribSelectAction(SubProductAttributeInfo attrib)
        {
            SelectedAttribute = attrib;
            // Views are told that values are loading before the request starts, so they can show
            // progress.
            AttribValuesLoading?.Invoke(this, EventArgs.Empty);
            await DownloadAttribValues();
        }

        private void SelectAttribItems(string code)
        {
            foreach (var attrib in AttribItems)
            {
                if (attrib.Attribute.Code == code)
                {
                    attrib.Select();
                }
                else
                {
                    attrib.UnSelect();
                }
            }
        }

        private async Task AttribValueSelectAction(string value)
        {
            lock (_attribSelectedLock)
            {
                if (IsDownloadingAttribs)
                {
                    return;
                }
            }

            // SingleOrDefault would throw if two items shared a code; SetAttributes groups by
            // code, so each code appears once.
            var selectedItem = AttribItems.SingleOrDefault(x => x.Attribute.Code == SelectedAttribute.Code);
            if (selectedItem == null)
            {
                return;
            }

            // The attribute item is marked as having filter values before the delayed search runs.
            selectedItem.Check();
            Filter.AddAttributeValue(attribute: SelectedAttribute, attribVal: value);
            await SearchProducts(TimeSpan.FromMilliseconds(AttribFilterDelayMsec));
        }

        private async Task AttribValueUnSelectAction(string value)
        {
            Filter.RemoveAttributeValue(code: SelectedAttribute.Code, attribVal: value);
            // The attribute's check is cleared only when its last value is removed; with A and B
            // ticked, unticking A keeps it checked.
            if (!Filter.HasAttribute(SelectedAttribute.Code))
            {
                var selectedItem = AttribItems.SingleOrDefault(x => x.Attribute.Code == SelectedAttribute.Code);
                selectedItem?.UnCheck();
            }

            await SearchProducts(TimeSpan.FromMilliseconds(AttribFilterDelayMsec));
        }

        /// <summary>
        /// Clears every attribute value and the value list but keeps the keyword and the selected
        /// attribute. It calls DownloadSubProducts directly, so the reload starts at once with no
        /// delay and no cancellation token.
        /// </summary>
        private async Task ClearFilterAction()
        {
            ClearAttribFilterItems();
            ClearAttribValues();
            await DownloadSubProducts();
        }

        private void ClearAttribFilterItems()
        {
            Filter.ClearAttribItems();
            if (AttribItems == null)
            {
                return;
            }

            foreach (var attrib in AttribItems)
            {
                attrib.UnCheck();
            }
        }

        private void ClearAttributeSelection()
        {
            ClearAttribValues();
            SelectedAttribute = null;
        }

        private void ClearAttribValues()
        {
            SetAttribValues(Enumerable.Empty<string>());
        }

        private async Task SearchSubProductAction()
        {
            // A one-character keyword such as "a" is ignored, while an empty keyword or one of two
            // or more characters is applied.
            if (!string.IsNullOrWhiteSpace(KeyWord) && KeyWord.Length < MinSearcherKeywordLen)
            {
                return;
            }

            Filter.KeyWord = KeyWord;
            // A keyword search drops the selected attribute and its value list, but the ticked
            // values stay in Filter.
            ClearAttributeSelection();
            await SearchProducts(TimeSpan.FromMilliseconds(TextSearcherDelayMsec));
        }

        private async Task InitProducts()
        {
            await DownloadSubProducts();
            AreProductsInitialized = true;
        }

        /// <summary>
        /// Each call cancels the previous token, so among calls made within the delay only the last
        /// one downloads. Cancellation during either the delay or the download is swallowed.
        /// </summary>
        private async Task SearchProducts(TimeSpan delay)
        {
            _searchTokenSource?.Cancel();
            _searchTokenSource = new CancellationTokenSource();
            try
            {
                await Task.Delay(delay, _searchTokenSource.Token);
                await DownloadSubProducts(_searchTokenSource.Token);
            }
            catch (OperationCanceledException)
            {
            }
        }

        /// <summary>
        /// Always loads page 0 and resets the page index to match. A null response is treated as
        /// EmptyResult, and attributes are rebuilt before the list is replaced.
        /// </summary>
        private async Task DownloadSubProducts(CancellationToken ct = default(CancellationToken))
        {
            if (ProductCid == null)
            {
                throw new ArgumentNullException(nameof(ProductCid));
            }

            SubProductsChanging?.Invoke(this, EventArgs.Empty);
            var packet = await _subProductService.SearchSubProductsAsync(ProductCid, Filter, new DataPage(0, SubProductPageSize), ct)
                    ?? SubProductSearchResult.EmptyResult;

            SubProductPageIndex = 0;
            TotalCount = packet.SubProductItemsCount;
            SetAttributes(packet.AvailableAttribs);
            SetSubProducts(packet.SubProducts);
        }

        void SetSubProducts(IEnumerable<SubProductInfo> productInfos)
        {
            // The old collection is cleared before the new one is built, so ToSubProductListItems
            // sees it empty and numbering restarts at 0; SubProductsChanged tells views to bind to
            // the new instance.
            SubProductItems?.Clear();
            SubProductItems = new ObservableCollection<SubProductListItem>(ToSubProductListItems(productInfos));
            SubProductsChanged?.Invoke(this, null);
        }

        /// <summary>
        /// SubProductPageIndex is reset when a new search loads page 0, so after a reload the next
        /// page requested is page 1.
        /// </summary>
        private async Task LoadMoreSubProducts()
        {
            if (ProductCid == null)
            {
                throw new ArgumentNullException(nameof(ProductCid));
            }

            // The index is incremented before the request, so the first call after a reload asks
            // for page 1. No token is passed, so a search started meanwhile does not cancel this
            // call, and the index stays advanced even when the page comes back empty.
            var packet = await _subProductService.SearchSubProductsAsync(ProductCid, Filter, new DataPage(++SubProductPageIndex, SubProductPageSize)) ??
                    SubProductSearchResult.EmptyResult;

            SetMoreSubProducts(packet.SubProducts);
        }

        void SetMoreSubProducts(IEnumerable<SubProductInfo> productInfos)
        {
            bool hasNewData = false;
            // LoadStarted is raised on every call, but LoadEnded only when items were appended; it
            // carries the new count, for example 140 after a second page of 70.
            SubProductsLoadStarted?.Invoke(this, EventArgs.Empty);

            foreach (var item in ToSubProductListItems(productInfos))
            {
                SubProductItems.Add(item);
                hasNewData = true;
            }

            if (hasNewData)
            {
                SubProductsLoadEnded?.Invoke(this, SubProductItems.Count);
            }
        }

        private async Task DownloadAttribValues()
        {
            // The flag is set before the previous request is cancelled, so value ticks stay
            // blocked throughout the swap.
            lock (_attribSelectedLock)
            {
                IsDownloadingAttribs = true;
            }

            _attribValuesTokenSource?.Cancel();
            _attribValuesTokenSource = new CancellationTokenSource();
            
            try
            {
                // An early return still passes through finally, so the flag is cleared.
                if (SelectedAttribute == null)
                {
                    return;
                }

                SetAttribValues(await _subProductService
                    .GetAttribValuesAsync(ProductCid, SelectedAttribute.Code, _attribValuesTokenSource.Token));

                AttribValuesChanged?.Invoke(this, EventArgs.Empty);
            }
            catch (OperationCanceledException)
            {
            }
            finally
            {
                lock (_attribSelectedLock)
                {
                    IsDownloadingAttribs = false;
                }
            }
        }

        void SetAttributes(IEnumerable<SubProductAttributeInfo> apiInfos)
        {
            // A null attribute list from the service leaves the current items and selection as
            // they are.
            if (apiInfos == null)
            {
                return;
            }

            // Attributes already in the filter are tagged and put ahead of those returned by the
            // service, so an attribute the service no longer returns stays listed as checked.
            var current = Filter.CurrentlyFilteredAttribs.Select(x => new { IsInFilter = true, Attribute = x });
            var selectedAttributeCode = SelectedAttribute?.Code;
            var available = apiInfos.Select(x => new { IsInFilter = false, Attribute = x });

            // Grouping by code merges duplicates, and Last prefers the service's copy. For
            // example, with Color in the filter and Size and Color returned, there are two items,
            // and Color is checked and uses the returned info.
            AttribItems = current.Concat(available)
                .GroupBy(x => x.Attribute.Code)
                .Select(g => new SubProductFilterAttribViewItem
                {
                    Attribute = g.Last().Attribute,
                    IsChecked = g.Any(x => x.IsInFilter),
                    IsSelected = selectedAttributeCode != null && g.Key == selectedAttributeCode,
                    SelectAttribCommand = SelectAttribCommand
                }).ToList();

            // When the selected attribute has vanished from the rebuilt list, the selection and
            // its value list are cleared.
            if (selectedAttributeCode != null && AttribItems.All(x => x.Attribute.Code != selectedAttributeCode))
            {
                ClearAttributeSelection();
            }

            AttributesChanged?.Invoke(this, EventArgs.Empty);
        }

        void SetAttribValues(IEnumerable<string> values)
        {
            // With no selected attribute or no values, the existing list is emptied in place
            // rather than replaced.
            if (SelectedAttribute == null || values == null)
            {
                AttribValueItems?.Clear();
                AttribValuesChanged?.Invoke(this, EventArgs.Empty);
                return;
            }

            // Each value is pre-ticked when Filter already holds it for the selected attribute's
            // code.
            AttribValueItems = values.Select(x => new SubProductFilterAttribValueViewItem
            {
                IsChecked = Filter.HasAttributeValue(SelectedAttribute.Code, x),
                Value = x,
                CheckValueCommand = SelectAttribValueCommand,
                UnCheckValueCommand = UnSelectAttribValueCommand,
            }).ToList();

            AttribValuesChanged?.Invoke(this, EventArgs.Empty);
        }

        async Task OpenSubProductDetailAction(string subProductId)
        {
            if (_hasOpenActionStarted)
            {
                return;
            }

            _hasOpenActionStarted = true;
            var subProduct = await _subProductService.GetSubProductAsync(subProductId);
            if (subProduct == null)
            {
                // A missing sub-product releases the guard so another tap can try again.
                _hasOpenActionStarted = false;
                return;
            }

            GoogleAnalyticsGateway.TrackAction(Actions.ClickSubProductFromSearchList, subProduct.Id);
            await _navigator.ShowView(NavigationTypeKey.SubProductDetail, subProduct);
            _hasOpenActionStarted = false;
        }

        IEnumerable<SubProductListItem> ToSubProductListItems(IEnumerable<SubProductInfo> productInfos)
        {
            // Numbering continues from the last item's Index, or starts at 0 when the list is null
            // or empty; after an item with index 69, new items start at 70. The start is computed
            // when the method is called, although Select runs lazily.
            int firstItemIndex = SubProductItems?.LastOrDefault()?.Index + 1 ?? 0;
            return productInfos.Select((x, i) => new SubProductListItem
            {
                Index = firstItemIndex + i,
                SubProductId = x.Id,
                Description = x.Description,
                OpenSubProductDetailsCommand = OpenSubProductDetailCommand
            });
        }
    }
}

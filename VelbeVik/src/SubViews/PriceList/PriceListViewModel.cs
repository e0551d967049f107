/*
 * Holds the price list state behind PriceListView: items loaded at construction, the keyword, the
 * two picker selections and the filtered items derived from them. A search or a picker index
 * change reruns FilterList, which queries the price list service with a filter built from the
 * selections and republishes PriceListItems. Picker option lists are rebuilt only for pickers with
 * no selection, and the view is told through a PropertyChanged for SearchCommand. Each item
 * carries OpenProductUrl, which looks up the product and opens its details view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelbeVik.Base.GenericViewModel;
using VelbeVik.Navigator;
using VelbeVik.Services.Authentication;
using VelbeVik.Services.Language;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Pis;
using VelbeVik.Services.PriceList;
using VelbeVik.Services.Share;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Utilities.Messaging;
using VelbeVik.Services.Utilities.Url;

namespace VelbeVik.SubViews.PriceList
{
    public class PriceListViewModel : ViewModelBase
    {
        #region Services

        private readonly IPriceListService _priceListService;
        private readonly IPisService _pisService;
        private readonly IUrlGenerator _urlGenerator;
        private readonly IExternalAppOpener _externalAppOpener;
        private readonly INavigator _navigator;
        private readonly IPopupManager _popupManager;

        private IEnumerable<PriceListViewItem> _priceListItems;

        #endregion

        #region Private Fields

        /// <summary>
        /// -1 means no selection; GetFilterDto then sends an empty string for that filter.
        /// </summary>
        private int _codePickerSelectedIndex = -1;
        private int _groupPickerSelectedIndex = -1;

        #endregion

        #region Commands

        public DelegateCommand SearchCommand { get; }
        public DelegateCommand DownloadExcelCommand { get; }
        public DelegateCommand OpenProductUrl;

        #endregion

        #region Public Properties

        public string KeyWord { get; set; }

        public IEnumerable<PriceListViewItem> PriceListItems
        {
            get => _priceListItems;
            private set
            {
                _priceListItems = value;
                RaisePropertyChanged(nameof(PriceListItems));
            }
        }

        public IEnumerable<string> CodePickerItems;
        public IEnumerable<string> GroupPickerItems;

        /// <summary>
        /// Setting an unchanged index returns early; any other value refilters immediately.
        /// </summary>
        public int CodePickerSelectedIndex
        {
            get => _codePickerSelectedIndex;
            set
            {
                if (value == _codePickerSelectedIndex)
                {
                    return;
                }

                _codePickerSelectedIndex = value;
                FilterList();
            }
        }

        public int GroupPickerSelectedIndex
        {
            get => _groupPickerSelectedIndex;
            set
            {
                if (value == _groupPickerSelectedIndex)
                {
                    return;
                }

                _groupPickerSelectedIndex = value;
                FilterList();
            }
        }

        public bool IsInternalUserLogged { get; set; }



        #endregion

        #region Constructor

        public PriceListViewModel(IPriceListService priceListService, IPisService pisService,
            IExternalAppOpener externalAppOpener, IUrlGenerator urlGenerator, 
			INavigator navigator, IPopupManager popupManager, IAuthenticationManager authenticationManager)
        {
            _priceListService = priceListService;
            _pisService = pisService;
            _externalAppOpener = externalAppOpener;
            _urlGenerator = urlGenerator;
            _navigator = navigator;
            _popupManager = popupManager;

            IsInternalUserLogged = authenticationManager.IsUserLoggedIn;

            // Blocks the constructor until the initial load finishes, so items and picker lists
            // are filled before the view can bind.
            Task.Run(LoadData).Wait();

            SearchCommand = new DelegateCommand(SearchAction);
            DownloadExcelCommand = new DelegateCommand(DownloadExcelAction);
            OpenProductUrl = new DelegateCommand<string>(async productId => await OpenProductAsync(productId));
        }

        #endregion

        #region Command Delegates

        private void DownloadExcelAction()
        {
            _externalAppOpener.OpenUri(_urlGenerator.GetPriceListExcelUrl());
        }

        private void SearchAction()
        {
            FilterList();
        }

        /// <summary>
        /// Maps each selected index to its text with ElementAt on the current picker list, which
        /// FilterList leaves unchanged while a selection exists, so the index still points at the
        /// chosen entry. ProductRange is always empty.
        /// </summary>
        private PriceListFilterDto GetFilterDto()
        {
            return new PriceListFilterDto
            {
                ProductRange = string.Empty,
                DiscountCode = CodePickerSelectedIndex != -1
                    ? CodePickerItems.ElementAt(CodePickerSelectedIndex)
                    : string.Empty,
                ProductGroup = GroupPickerSelectedIndex != -1
                    ? GroupPickerItems.ElementAt(GroupPickerSelectedIndex)
                    : string.Empty
            };
        }

        /// <summary>
        /// A null result or any exception from the lookup shows the same localized not-found alert
        /// instead of navigating.
        /// </summary>
        private async Task OpenProductAsync(string productId)
        {
            try
            {
                var subProduct = await _pisService.GetSubProductAsync(productId);
                if (subProduct != null)
                {
                    await _navigator.ShowView(NavigationTypeKey.SubProductDetails, subProduct);
                    return;
                }

                await _popupManager.DisplayAlert("", "PisProductNotFound".Localize(), "OK");
            }
            catch (Exception)
            {
                await _popupManager.DisplayAlert("", "PisProductNotFound".Localize(), "OK");
            }
        }

        #endregion

        #region Data Loading

        /// <summary>
        /// Loads all items without filters, then computes picker options for the current keyword
        /// and selections.
        /// </summary>
        public async Task LoadData()
        {
            var priceItems = await _priceListService.GetAll();
            PriceListItems = new List<PriceListViewItem>();
            // Select is lazy: a new PriceListViewItem is created each time the sequence is
            // enumerated, reading OpenProductUrl at that moment.
            PriceListItems = priceItems.Select(CreatePriceListViewItem);
            var codes = _priceListService.GetCodes(KeyWord, GetFilterDto());
            var groups = _priceListService.GetGroups(KeyWord, GetFilterDto());
            CodePickerItems = codes;
            GroupPickerItems = groups;
        }

        public void FilterList()
        {
            var priceItems = _priceListService.GetAll(KeyWord, GetFilterDto());
            PriceListItems = priceItems.Select(CreatePriceListViewItem);
            var codes = _priceListService.GetCodes(KeyWord, GetFilterDto());
            var groups = _priceListService.GetGroups(KeyWord, GetFilterDto());
            // A picker with a selection keeps its list so its index stays valid; for example group
            // index 2 still names the same group after the refilter.
            if (CodePickerSelectedIndex == -1)
            {
                CodePickerItems = codes;
            }

            if (GroupPickerSelectedIndex == -1)
            {
                GroupPickerItems = groups;
            }

            // Not a command change: PriceListView treats this name as the cue to refresh the
            // pickers and relayout.
            RaisePropertyChanged(nameof(SearchCommand));
        }
        private PriceListViewItem CreatePriceListViewItem(PriceItem priceItem)
        {
            return new PriceListViewItem
            {
                Item = priceItem,
                ShowCommand = OpenProductUrl
            };
        }
        #endregion
    }
}

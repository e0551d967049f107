/*
 * Backs the detail screen of one sub product: it turns a SubProduct into display data and runs the
 * actions offered there. The constructor takes its services, reads the store URL, checks once
 * whether store prices are available, builds the commands and the context-menu items, and loads
 * the hide-price flag. OnNavigatedTo then supplies the SubProduct, fills the long description,
 * starts the eFinder lookup in the background and loads comment info. Prices come from a cascade:
 * the price list, then the store if it is available, else the PIS service with a timeout. Price
 * results, timeouts and eFinder visibility are reported through named WeakEventManager events, not
 * through property notifications.
 */
namespace VelbeVik.SubViews.Products.SubProduct
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    using DRAVEVIO.DRASALIN.Common.Helper;
    using DRAVEVIO.DRASALIN.Common.Utilities.GoogleAnalytics;
    using DRAVEVIO.DRASALIN.Common.Gateways;
    using DRAVEVIO.DRASALIN.Common.Utilities;
    using DRAVEVIO.DRASALIN.CommunicationModel.Enum;
    using DRAVEVIO.DRASALIN.CommunicationModel.Model;

    using VelbeVik.Base.GenericViewModel;
    using VelbeVik.Controls.PopoutMenu;
    using VelbeVik.Navigator;
    using VelbeVik.Services.Document;
    using VelbeVik.Services.EFinder;
    using VelbeVik.Services.Language;
    using VelbeVik.Services.Mail;
    using VelbeVik.Services.Navigation;
    using VelbeVik.Services.Pis;
    using VelbeVik.Services.Portfolio;
    using VelbeVik.Services.PriceList;
    using VelbeVik.Services.ProductComments;
    using VelbeVik.Services.ProductPrice;
    using VelbeVik.Services.Share;
    using VelbeVik.Services.TaskManager;
    using VelbeVik.Services.Tracking;
    using VelbeVik.Services.Utilities;
    using VelbeVik.Services.Utilities.Http;
    using VelbeVik.Services.Utilities.Messaging;
    using VelbeVik.Services.Utilities.Url;
    using VelbeVik.SubViews.Portfolios;
    using VelbeVik.Utilities;

    using Newtonsoft.Json.Linq;

    using Xamarin.Forms;

    /// <summary>
    /// The sub product detail view model.
    /// </summary>
    public class SubProductDetailViewModel : ViewModelBase, INavigable
    {
        // The code of the general info attribute holding the long description.
        private const string LongDescriptionGroupCode = "LongDescription";

        private readonly IShareService _shareService;
        private readonly INavigator _navigator;
        private readonly ISubProductService _subProductService;
        private readonly ISubProductImageService _imageService;
        private readonly IPopupManager _popupManager;
        private readonly IPisService _pisService;
        private readonly Services.Interfaces.IUserCurrentSettings _userCurrentSettings;
        private readonly ITrackingService _trackingService;
        private readonly ICountryLanguageService _countryLanguageService;
        private readonly IProductCommentsService _productCommentsService;
        private readonly IHttpClientFactory _httpClientFactory;
        private readonly IUrlGenerator _urlGenerator;
        private readonly IStoreProductPriceService _storeProductPriceService;
        private readonly IEFinderService _eFinderService;
        private readonly IPriceListService _priceListService;
        /// <summary>
        /// Read once in the constructor from country and language; GoToStoreAction puts the sub
        /// product Id in place of any "&lt;productId&gt;" token in it.
        /// </summary>
        private readonly string _storeUrl;

        /// <summary>
        /// A plain public field: the constructor sets it to true only when no store price is
        /// available and a store URL exists, and GetMirakleStorePrice later sets it from the URL
        /// alone once offers are found.
        /// </summary>
        public bool IsGoToStoreButtonVisible;
        private bool _isShowMoreContextMenuVisible;
        /// <summary>
        /// Set while ShowDocumentAction is fetching, so that a second request made during the fetch
        /// is ignored rather than run alongside it.
        /// </summary>
        private bool _isDownloadingDocument;

        /// <summary>
        /// Assigned only in OnNavigatedTo; most readers use null-conditional access, but
        /// GetPriceFromPriceList dereferences it directly, so the price commands need navigation to
        /// have happened first.
        /// </summary>
        private SubProduct SubProduct { get; set; }

        /// <summary>
        /// Starts from the country/language setting and is overwritten by GetMirakleStorePrice:
        /// true when no store has offers, false otherwise.
        /// </summary>
        public bool HidePrice { get; private set; }

        /// <summary>
        /// Gets the share command.
        /// </summary>
        public DelegateCommand ShareCommand { get; }

        /// <summary>
        /// Gets the add to portfolio command.
        /// </summary>
        public DelegateCommand AddToPortfolioCommand { get; }

        /// <summary>
        /// Gets the show more context menu command command.
        /// </summary>
        public DelegateCommand<VisualElement> ShowMoreContextMenuCommand { get; }

        /// <summary>
        /// Gets the close show more menu context command.
        /// </summary>
        public DelegateCommand CloseShowMoreMenuContextCommand { get; }

        /// <summary>
        /// Runs the same GetSubProductPrice cascade as RefreshDelegateCommand.
        /// </summary>
        public DelegateCommand GetSubProductPriceCommand { get; }

        /// <summary>
        /// Gets the web page command.
        /// </summary>
        public DelegateCommand GoToWebPageCommand { get; }

        public DelegateCommand GoToStoreCommand { get; }

        public DelegateCommand RefreshDelegateCommand { get; set; }

        /// <summary>
        /// Gets the go to voltimum comments command.
        /// </summary>
        public DelegateCommand GoToVoltimumCommentsCommand { get; }

        /// <summary>
        /// Gets the go to comments list command.
        /// </summary>
        public DelegateCommand GoToCommentsListCommand { get; }

        /// <summary>
        /// Handed to every attribute group built in AttribGroups, so an item in a group can ask for
        /// a document by its id.
        /// </summary>
        public DelegateCommand ShowDocument { get; }

        /// <summary>
        /// Raised once a price has been set from the price list, from store offers, or from a PIS
        /// response; handlers are kept by WeakEventManager under the event's name and removed by
        /// the handler's target.
        /// </summary>
        public event EventHandler GettingPriceEnded
        {
            add => WeakEventManager.WeakSubscribe(value, nameof(GettingPriceEnded));
            remove => WeakEventManager.Unsubscribe(value.Target, nameof(GettingPriceEnded));
        }

        /// <summary>
        /// Raised when the PIS price request takes longer than 15 seconds or throws.
        /// </summary>
        public event EventHandler GettingPriceTimeOut
        {
            add => WeakEventManager.WeakSubscribe(value, nameof(GettingPriceTimeOut));
            remove => WeakEventManager.Unsubscribe(value.Target, nameof(GettingPriceTimeOut));
        }

        /// <summary>
        /// Replaced as a whole by SetShowMoreContextMenuItems and passed as-is to the popout menu
        /// each time it opens.
        /// </summary>
        private List<ShowMoreContextMenuItem> _items = new List<ShowMoreContextMenuItem>();

        public SubProductDetailViewModel(
            IShareService shareService,
            INavigator navigator,
            ISubProductService subProductService,
            ISubProductImageService subProductImageService,
            IPopupManager popupManager,
            IPisService pisService,
            Services.Interfaces.IUserCurrentSettings userCurrentSettings,
            ITrackingService trackingService,
            ICountryLanguageService countryLanguageService,
            IProductCommentsService productCommentsService,
            IHttpClientFactory httpClientFactory,
            IUrlGenerator urlGenerator,
            IStoreProductPriceService storeProductPriceService,
            IEFinderService eFinderService,
            IPriceListService priceListService)
        {
            this._shareService = shareService;
            this._navigator = navigator;
            this._subProductService = subProductService;
            this._imageService = subProductImageService;
            this._popupManager = popupManager;
            this._pisService = pisService;
            this._userCurrentSettings = userCurrentSettings;
            this._trackingService = trackingService;
            this._countryLanguageService = countryLanguageService;
            this._productCommentsService = productCommentsService;
            this._httpClientFactory = httpClientFactory;
            this._urlGenerator = urlGenerator;
            this._storeProductPriceService = storeProductPriceService;
            this._eFinderService = eFinderService;
            this._priceListService = priceListService;

            // Must come before IsStoreUrlAvailable below, which tests this value.
            this._storeUrl = this.GetStoreUrlForCountry();

            this.ShareCommand = new DelegateCommand(async () => await this.ShareAction());
            this.AddToPortfolioCommand = new DelegateCommand(async () => await this.AddToPortfolioAction());
            this.ShowMoreContextMenuCommand = new DelegateCommand<VisualElement>(this.ShowMoreContextMenuAction);
            this.CloseShowMoreMenuContextCommand = new DelegateCommand(this.CloseShowMoreContextMenuAction);
            this.GetSubProductPriceCommand = new DelegateCommand(async () => await this.GetSubProductPrice());
            this.GoToWebPageCommand = new DelegateCommand(async () => await this.GoToWebPageAction());

            this.GoToStoreCommand = new DelegateCommand(async () => await this.GoToStoreAction());

            this.RefreshDelegateCommand = new DelegateCommand(async () => await this.GetSubProductPrice());

            this.GoToVoltimumCommentsCommand = new DelegateCommand(async () => await this.GoToVoltimumCommentsAction());
            this.GoToCommentsListCommand = new DelegateCommand(async () => await this.GoToCommentsListAction());
            this.ShowDocument = new DelegateCommand<string>(async s => await this.ShowDocumentAction(s));

            this.GoToEFinderCommand = new DelegateCommand(this.GoToEFinderAction);

            // Blocks the constructor until the store availability check finishes, and also sets
            // IsMirakleStoreAvailable as a side effect.
            this.IsGoToStoreButtonVisible = this.IsStoreUrlAvailable();
            // Has to follow the command assignments, because each menu item captures the command
            // reference at this point; called earlier, the items would hold null.
            this.SetShowMoreContextMenuItems();

            this.LoadHidePriceFlag();
        }

        /// <inheritdoc />
        public Task OnNavigatedTo(object parameter)
        {
            // Anything other than a SubProduct, null included, fails here, so every later member
            // can assume the product was given.
            this.SubProduct = parameter as SubProduct ?? throw new ArgumentNullException("subProduct");

            this.PopulateLongDescription();

            // Run through TaskManager so that the eFinder search does not delay navigation; its
            // result arrives later through EFinderVisibilityChanged.
            TaskManager.Run(this.LoadEFinderShortcutVisibility);

            this.InitProductCommentInfo();
            return Task.FromResult(true);
        }

        /// <summary>
        /// Searches eFinder with a one-element list holding this Id; visible means a non-null,
        /// non-empty result, and the same value is raised to listeners. Nothing happens when there
        /// is no Id.
        /// </summary>
        private async void LoadEFinderShortcutVisibility()
        {
            if (!string.IsNullOrEmpty(this.SubProductId))
            {
                var searchResult = await this._eFinderService.Search(new List<string> { this.SubProductId });
                this.IsEFinderVisible = searchResult != null && searchResult.Any();
                WeakEventManager.InvokeHandlers(nameof(EFinderVisibilityChanged), this, searchResult != null && searchResult.Any());
            }
        }

        public bool IsEFinderVisible { get; private set; }

        public event EventHandler<bool> EFinderVisibilityChanged
        {
            add => WeakEventManager.WeakSubscribe(value, nameof(EFinderVisibilityChanged));
            remove => WeakEventManager.Unsubscribe(value.Target, nameof(EFinderVisibilityChanged));
        }

        /// <summary>
        /// Follows SubProduct.DisplayName, so ExtendedName "A" with ProductName "B" shows "A - B";
        /// it is null before navigation.
        /// </summary>
        public string DisplayName => this.SubProduct?.DisplayName;

        /// <summary>
        /// The long-description text, filled by PopulateLongDescription from the general info
        /// attribute with code LongDescription.
        /// </summary>
        public string LoginDescription { get; private set; }

        public string SubProductId => this.SubProduct?.Id;

        public bool HasImage => this.SubProduct?.HasImage ?? false;

        public bool HasComments { get; private set; }

        public string Price { get; private set; }

        public int SellersCount { get; private set; }

        /// <summary>
        /// Set only once, by IsStoreUrlAvailable during construction; GetSubProductPrice checks
        /// availability again on each call.
        /// </summary>
        public bool IsMirakleStoreAvailable { get; private set; }

        public bool IsInSales => this._navigator.IsInSales;

        public DelegateCommand GoToEFinderCommand { get; }

        /// <summary>
        /// A new StreamImageSource is made on every read; the image service opens the stream only
        /// when the source asks for it, passing the source's cancellation token.
        /// </summary>
        public ImageSource Image => this.HasImage
            ? new StreamImageSource { Stream = ctx => this._imageService.GetImageAsync(this.SubProduct, ctx) }
            : null;

        /// <summary>
        /// Gets the attribute groups.
        /// </summary>
        public IEnumerable<SubProductDetailGroupViewItem> AttribGroups
        {
            // Rebuilt on each read from the current SubProduct: the general info group comes first
            // when present, then one item per attribute group in their original order.
            get
            {
                if (this.SubProduct == null)
                {
                    return Enumerable.Empty<SubProductDetailGroupViewItem>();
                }

                List<SubProductDetailGroupViewItem> result = new List<SubProductDetailGroupViewItem>();

                SubProductDetailGroupViewItem generalInfoGroup = this.CreateGeneralInfoGroup();

                if (generalInfoGroup != null)
                {
                    result.Add(generalInfoGroup);
                }

                // With no attribute groups the result holds only the general info group, or is
                // empty when that is missing too.
                if (this.SubProduct.AttributeGroups == null)
                {
                    return result;
                }

                // Only these groups get Code and the ShowDocument command; the general info group
                // has neither. Attribute items are projected lazily and read when the view
                // enumerates them.
                result.AddRange(this.SubProduct.AttributeGroups.Select(
                    g => new SubProductDetailGroupViewItem
                             {
                                 GroupName = g.Description,
                                 Code = g.Code,
                                 ShowDocument = this.ShowDocument,
                                 AttribItems = ToAttribViewItem(g.Attributes)
                             }));

                return result;
            }
        }

        public ProductCommentInfo ProductCommentInfo { get; set; }

        /// <summary>
        /// Returns null when there are no general info attributes. The LongDescription attribute is
        /// left out here because it is shown separately through LoginDescription.
        /// </summary>
        private SubProductDetailGroupViewItem CreateGeneralInfoGroup()
        {
            if (this.SubProduct?.GeneralInfoAttributes == null)
            {
                return null;
            }

            return new SubProductDetailGroupViewItem
                       {
                           GroupName = "Product_GeneralInfo_Group2".Localize(),
                           AttribItems = ToAttribViewItem(
                               this.SubProduct.GeneralInfoAttributes.Where(x => x.Code != LongDescriptionGroupCode))
                       };
        }

        /// <summary>
        /// Values are joined with newlines, so an attribute with values "230" and "V" shows as
        /// "230" and "V" on two lines.
        /// </summary>
        private static IEnumerable<SubProductDetailAttribViewItem> ToAttribViewItem(IEnumerable<SubProductAttribute> attribs)
        {
            return attribs.Select(
                x => new SubProductDetailAttribViewItem { Description = x.Description, Value = string.Join("\n", x.Values) });
        }

        /// <summary>
        /// Clears LoginDescription when no general info or no LongDescription attribute exists.
        /// SingleOrDefault throws InvalidOperationException if two attributes carry that code.
        /// </summary>
        private void PopulateLongDescription()
        {
            if (this.SubProduct?.GeneralInfoAttributes == null)
            {
                this.LoginDescription = null;
                return;
            }

            IEnumerable<string> longDescAttribValues = this.SubProduct.GeneralInfoAttributes
                .SingleOrDefault(x => x.Code == LongDescriptionGroupCode)?.Values;

            if (longDescAttribValues == null)
            {
                this.LoginDescription = null;
                return;
            }

            this.LoginDescription = string.Join("\n", longDescAttribValues);
        }

        /// <summary>
        /// The share action.
        /// </summary>
        private async Task ShareAction()
        {
            // Wraps the product in SubProductMaiAdapter for the mail content and passes the Id
            // beside it.
            await this._shareService.ShareByEmail(new SubProductMaiAdapter(this.SubProduct), this.SubProductId);
        }

        /// <summary>
        /// The add to portfolio action.
        /// </summary>
        private async Task AddToPortfolioAction()
        {
            // The sub product is first stored through the sub product service; any exception from
            // that turns into an error alert, and no navigation follows.
            bool success = true;

            try
            {
                await this._subProductService.Store(this.SubProduct);
            }
            catch (Exception)
            {
                success = false;
            }

            if (!success)
            {
                await this._popupManager.DisplayErrorAlert("SubProductDetal_AddToMySelectioError".Localize());
                return;
            }

            // Describes the sub product to the my-selection screen as a SubProduct-linked item
            // carrying its display name and Id.
            PortfolioContentBO portfolioContentBo = new PortfolioContentBO(null, this.SubProduct.DisplayName,
                                                                           this.SubProductId,
                                                                           LinkedItemType.SubProduct, false, false,
                                                                           PortfolioKind.NotSet, ContentType.ObjectData, false);
            MySelectionViewParameter viewParameter = new MySelectionViewParameter(portfolioContentBo);

            // Navigation is posted to the main thread because Xamarin.Forms UI work must run
            // there; the method returns before the view is shown.
            Device.BeginInvokeOnMainThread(
                () => this._navigator.ShowView(NavigationTypeKey.PortfolioAddToMySelection, viewParameter));
        }

        /// <summary>
        /// Gets or sets a value indicating whether is show more context menu visible.
        /// </summary>
        public bool IsShowMoreContextMenuVisible
        {
            get
            {
                return this._isShowMoreContextMenuVisible;
            }

            // Acts only on a real change; switching to false also closes the popup notification,
            // so hiding the flag and closing the menu stay in step.
            set
            {
                if (value != this._isShowMoreContextMenuVisible)
                {
                    this._isShowMoreContextMenuVisible = value;

                    if (!this._isShowMoreContextMenuVisible)
                    {
                        this.PopupManager.CloseNotification();
                    }
                }
            }
        }

        /// <summary>
        /// The show more context menu action.
        /// </summary>
        ///<param name="visualElement">
        /// The visual Element.
        /// </param>
        private void ShowMoreContextMenuAction(VisualElement visualElement)
        {
            // The flag is raised before the menu is shown so that a later close sees a change and
            // closes the notification.
            this.IsShowMoreContextMenuVisible = true;

            ShowMorePopOutContext showMorePopOutContext = new ShowMorePopOutContext
                                                              {
                                                                  MenuItems = this._items
                                                              };

            // The menu is anchored to the tapped visual element and lists the items built at
            // construction.
            this.PopupManager.DisplayShowMoreContextMenu(
                showMorePopOutContext,
                visualElement);
        }

        /// <summary>
        /// Sets the show more context menu items.
        /// </summary>
        private void SetShowMoreContextMenuItems()
        {
            // Three entries in fixed order: add to portfolio, share and web link, each bound to
            // its command from the constructor.
            this._items = new List<ShowMoreContextMenuItem>
                              {
                                  new ShowMoreContextMenuItem
                                      {
                                          Name = "ActionArea_AddToPortfolio".Localize(),
                                          Command = this.AddToPortfolioCommand
                                      },
                                  new ShowMoreContextMenuItem
                                      {
                                          Name = "ActionArea_Share".Localize(),
                                          Command = this.ShareCommand
                                      },
                                  new ShowMoreContextMenuItem
                                      {
                                          Name = "ActionArea_Weblink".Localize(),
                                          Command = this.GoToWebPageCommand
                                      }
                              };
        }

        /// <summary>
        /// The close show more context menu action.
        /// </summary>
        private void CloseShowMoreContextMenuAction()
        {
            this.IsShowMoreContextMenuVisible = false;
            // Closes the notification even when the flag was already false, since in that case the
            // setter does nothing.
            this.PopupManager.CloseNotification();
        }

        /// <summary>
        /// The go to web page action.
        /// </summary>
        private async Task GoToWebPageAction()
        {
            // Tracks the event before opening; the share URL comes from an IUrlGenerator resolved
            // inside GetSubProductShareUrl, not from the injected _urlGenerator.
            this._trackingService.TrackEvent(EventsToTrack.SubproductDetailWebLinkGiven.GetDescription());

            await this._navigator.ShowBrowser(this.SubProduct?.GetSubProductShareUrl());
        }

        /// <summary>
        /// The go to voltimun comments action.
        /// </summary>
        private async Task GoToVoltimumCommentsAction()
        {
            // ProductCommentInfo is set only when InitProductCommentInfo finds comment data, so
            // this and the comments list rely on HasComments gating them.
            await this._navigator.ShowBrowser(this.ProductCommentInfo.Link);
        }

        /// <summary>
        /// The go to comments list action.
        /// </summary>
        private async Task GoToCommentsListAction()
        {
            await this._navigator.ShowView(NavigationTypeKey.ProductCommentList, this.ProductCommentInfo.ProductComments);
        }

        /// <summary>
        /// The show Document action.
        /// </summary>
        private async Task ShowDocumentAction(string documentId)
        {
            if (this._isDownloadingDocument)
            {
                return;
            }
            this._isDownloadingDocument = true;

            DocumentItem docItem = null;
            // A client is taken from the factory on each call and disposed in the finally block
            // whatever the outcome.
            var httpClient = this._httpClientFactory.GetHttpClient();

            try
            {
                // Asks the document library for the JSON description of this document id; a
                // non-success status leaves docItem null, which leads to the error alert.
                var response = await httpClient.GetAsync(this._urlGenerator.GetDocumentFromDravevioLibraryByIdUrl(documentId));

                if (response.IsSuccessStatusCode)
                {
                    var jsonString = await response.Content.ReadAsStringAsync();
                    var documentContainer = JObject.Parse(jsonString);
                    var languageCode = LanguageMapper.FixLanguageCodeToISO(this._userCurrentSettings.Language);
                    // Takes the first "DocumentContainer" entry whose "LanguageCode" array holds
                    // the user's mapped code; with code "fr", entries coded ["en"] and ["fr","de"]
                    // pick the second.
                    var languageSpecificDocString = documentContainer["DocumentContainer"].Children().FirstOrDefault(b => b["LanguageCode"].Any(w=> w.ToString().Equals(languageCode)));
                    if (languageSpecificDocString == null)
                    {
                        // With no entry in the user's language, falls back to the first entry
                        // coded "en"; with neither, no document is opened.
                        languageSpecificDocString = documentContainer["DocumentContainer"].Children().FirstOrDefault(b => b["LanguageCode"].Any(w => w.ToString().Equals("en")));
                    }


                    if (languageSpecificDocString != null)
                    {
                        // The part id and title come from the chosen language entry, while the
                        // document id stays the one requested; either may be null if its key is
                        // missing.
                        var documentId2 = (languageSpecificDocString["DocumentPartID"])?.ToString();
                        var documentTitle = (languageSpecificDocString["Title"])?.ToString();

                        docItem = new DocumentItem
                                      {
                                          DravevioDocumentId = documentId,
                                          DravevioDocumentPartId = documentId2,
                                          Title = documentTitle
                                      };
                    }
                }
            }
            catch (Exception)
            {
                // ignored
            }
            finally
            {
                httpClient.Dispose();
            }

            // Reset after the catch-all block, so the guard is cleared on failure as well as on
            // success.
            this._isDownloadingDocument = false;

            if (docItem != null)
            {
                // Tracked only when a document was resolved, with the library document id as the
                // label.
                GoogleAnalyticsGateway.TrackAction(Actions.ClickOnDocument, docItem.DravevioDocumentId);

                await this._navigator.ShowDocument(docItem);
            }
            else
            {
                await this.PopupManager.DisplayErrorAlert("MessageBox_CannotDownloadFile_Title".Localize());
            }
        }

        /// <summary>
        /// The go to store action.
        /// </summary>
        private async Task GoToStoreAction()
        {
            GoogleAnalyticsGateway.TrackAction(Actions.ProductPriceStoreWebsite, "SubProductId: " + this.SubProduct?.Id);

            this._trackingService.TrackEvent(EventsToTrack.SubproductDetailMirakleStoreUrlGiven.GetDescription());

            // For example, a store template ending in "<productId>" and Id "ABC" opens the same
            // URL ending in "ABC".
            await this._navigator.ShowBrowser(this._storeUrl.Replace("<productId>", this.SubProduct?.Id));
        }

        /// <summary>
        /// Gets store url according to user settings.
        /// </summary>
        /// <returns>
        /// The store url.
        /// </returns>
        private string GetStoreUrlForCountry()
        {
            // May be null or empty for a country/language pair, in which case the store button
            // stays hidden.
            return this._countryLanguageService.GetStoreUrl(this._userCurrentSettings.Country, this._userCurrentSettings.Language);
        }

        /// <summary>
        /// True only when no store price is available and a store URL exists; when the store is
        /// available this returns false, and GetMirakleStorePrice sets visibility later.
        /// </summary>
        private bool IsStoreUrlAvailable()
        {
            this.IsMirakleStoreAvailable = Task.Run(() => this.CheckIfMiraklStorePriceIsAvailableAsync()).Result;

            return !this.IsMirakleStoreAvailable && !string.IsNullOrEmpty(this._storeUrl);
        }

        public async Task GetMirakleStorePrice()
        {
            SubProductOffers storeOffers = await this._storeProductPriceService.GetStoreOffersByProductId(
                this.SubProductId,
                CancellationToken.None);

            // No store has offers, so the price is hidden and no price is written, but
            // GettingPriceEnded is still raised below.
            if (storeOffers.StoreCount == 0)
            {
                this.HidePrice = true;
            }
            else
            {
                this.HidePrice = false;
                // The return value is ignored: when no symbol is found, symbol is null and the
                // concatenation below shows the bare number.
                this.TryGetCurrencySymbol(storeOffers.CurrencyIsoCode, out var symbol);

                // One less than the store count, so StoreCount 3 gives SellersCount 2.
                this.SellersCount = storeOffers.StoreCount - 1;
                // The invariant culture keeps "." as decimal point, so a symbol "€" and
                // LowestPrice 12.5 give "€12.5".
                this.Price = symbol + storeOffers.LowestPrice.ToString(CultureInfo.InvariantCulture);

                this.IsGoToStoreButtonVisible = !string.IsNullOrEmpty(this._storeUrl);
            }

            WeakEventManager.InvokeHandlers(nameof(GettingPriceEnded), this);
        }

        public bool TryGetCurrencySymbol(string isoCurrencySymbol, out string symbol)
        {
            // Scans every specific culture and builds its RegionInfo, skipping names that
            // RegionInfo rejects, then takes the symbol of the first region whose ISO currency
            // code matches; for a currency shared by several regions, the order of GetCultures
            // decides the symbol.
            symbol = CultureInfo.GetCultures(CultureTypes.AllCultures)
                .Where(c => !c.IsNeutralCulture)
                .Select(
                    culture =>
                        {
                            try
                            {
                                return new RegionInfo(culture.Name);
                            }
                            catch
                            {
                                return null;
                            }
                        })
                .Where(ri => ri != null && ri.ISOCurrencySymbol == isoCurrencySymbol)
                .Select(ri => ri.CurrencySymbol)
                .FirstOrDefault();

            // False, with symbol null, when no region uses the given ISO code.
            return symbol != null;
        }

        public async Task<bool> CheckIfMiraklStorePriceIsAvailableAsync()
        {
            return await this._storeProductPriceService.CheckIfMiraklStoreIsAvailable(CancellationToken.None);
        }

        /// <summary>
        /// The price list wins when it has an entry; otherwise store availability is checked again
        /// on each call, and the PIS service is the last source.
        /// </summary>
        public async Task GetSubProductPrice()
        {
            if (this.GetPriceFromPriceList())
            {
                return;
            }

            if (await this.CheckIfMiraklStorePriceIsAvailableAsync())
            {
                await this.GetMirakleStorePrice();
            }
            else
            {
                await this.GetPisSubproductPrice();
            }
        }

        private bool GetPriceFromPriceList()
        {
            // Needs SubProduct set; the price string is used as the list gives it, with no
            // formatting.
            PriceItem priceItem = this._priceListService.GetPrice(this.SubProduct.Id);
            if (priceItem != null)
            {
                this.Price = priceItem.Price;
                WeakEventManager.InvokeHandlers(nameof(GettingPriceEnded), this);
                return true;
            }

            return false;
        }

        private async Task GetPisSubproductPrice()
        {
            try
            {
                var requestTask =
                    this._pisService.GetSubProductPrice(this.SubProductId, this._userCurrentSettings.Country, this._userCurrentSettings.Language);

                // The request races a 15-second delay; on timeout the request is left running but
                // its result is never read.
                var timeoutTask = Task.Delay(TimeSpan.FromSeconds(15));

                if (await Task.WhenAny(requestTask, timeoutTask) == timeoutTask)
                {
                    WeakEventManager.InvokeHandlers(nameof(GettingPriceTimeOut), this);
                    return;
                }

                var subProductPrice = await requestTask;

                // A response without a price leaves Price unchanged, yet GettingPriceEnded is
                // still raised.
                if (subProductPrice.Price != null)
                {
                    this.Price = PriceHelper.GetFormattedPrice((double)subProductPrice.Price.Value, subProductPrice.Currency);
                }

                WeakEventManager.InvokeHandlers(nameof(GettingPriceEnded), this);
            }
            catch
            {
                // Any failure of the request is reported to listeners the same way as a timeout.
                WeakEventManager.InvokeHandlers(nameof(GettingPriceTimeOut), this);
            }
        }

        /// <summary>
        /// The init product comment info.
        /// </summary>
        private void InitProductCommentInfo()
        {
            // Without an Id there is nothing to look up, so HasComments keeps its current value.
            if (string.IsNullOrEmpty(this.SubProductId))
            {
                return;
            }

            this.ProductCommentInfo = this._productCommentsService.Get(this.SubProductId);

            if (this.ProductCommentInfo != null)
            {
                // Only ever set to true here; nothing in this class sets it back to false.
                this.HasComments = true;
            }
        }

        /// <summary>
        /// Loads the hide price flag.
        /// </summary>
        private void LoadHidePriceFlag()
        {
            // Gives HidePrice its initial value from the country and language; a store price
            // lookup may replace it.
            this.HidePrice = this._countryLanguageService.HidePrice(this._userCurrentSettings.Country, this._userCurrentSettings.Language);
        }

        /// <summary>
        /// Navigates to EFinder.
        /// </summary>
        private void GoToEFinderAction(object obj)
        {
            // Hands the sub product Id to the eFinder page; the command's argument is not used.
            this._navigator.ShowView(NavigationTypeKey.EFinderPage, this.SubProductId);
        }
    }
}

/*
 * Base view model for product pages that list linked sub-products. LoadSubProductLinksCommand
 * fetches links for ProductCid and publishes them through SubProductLinkItems, raising a changing
 * event before the request and a changed event after it. An empty result or a failure is reported
 * through LoadingLinkItemsFailed with a localized message. The two open commands go to the product
 * family view or to one sub-product's details and share the _hasOpenActionStarted guard, so only
 * one open runs at a time. Every action needs a known product CID and a network connection, and
 * reports no connection otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DRAVEVIO.DRASALIN.Common.Gateways;
using DRAVEVIO.DRASALIN.Common.Utilities.GoogleAnalytics;
using VelbeVik.Navigator;
using VelbeVik.Services.Authentication;
using VelbeVik.Services.Document;
using VelbeVik.Services.EFinder;
using VelbeVik.Services.Image;
using VelbeVik.Services.Interfaces;
using VelbeVik.Services.Jira;
using VelbeVik.Services.Language;
using VelbeVik.Services.Location;
using VelbeVik.Services.Mail;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Network;
using VelbeVik.Services.Partner;
using VelbeVik.Services.Phone;
using VelbeVik.Services.Pis;
using VelbeVik.Services.Share;
using VelbeVik.Services.Tracking;
using VelbeVik.Services.Training;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Utilities.Url;
using VelbeVik.Utilities.Messaging.Templates;
using VelbeVik.VmServices.Pis;

namespace VelbeVik.SubViews.Products.SubProduct
{
    public abstract class SubProductLinkingViewModel : BaseProductViewModel
    {
        private readonly IPisService _subProductService;
        private readonly INetworkManager _networkManager;
        /// <summary>
        /// Set while an open action is in progress; until it is cleared, further taps on either
        /// open command return at once.
        /// </summary>
        private bool _hasOpenActionStarted;
        private IList<SubProductLinkInfo> _subProductLinkItems;

        /// <summary>
        /// Count of links requested from the service.
        /// </summary>
        private const int DefaultSubProductLinksNumber = 3;

        #region Ctor - Dispose

        protected SubProductLinkingViewModel(
            INavigator navigator,
            IStickyHeaderNavigator stickyHeaderNavigator,
            INavigationElementService navigationElementService,
            IDocumentService documentService,
            IUserCurrentSettings userCurrentSettings,
            IPisService pisService,
            INetworkManager networkManager,
            IUrlGenerator urlGenerator,
            IShareService shareService,
            IPartnerService partnerService,
            ILocationService locationService,
            ITrainingService trainingService,
            ITrackingService trackingService,
            IAuthenticationManager authenticationManager,
            IOfflineImagesService offlineImagesService,
            IJiraService jiraService,
            IEFinderService eFinderService,
            IMailManager mailManager,
            IPhoneService phoneService)
            : base(
                  navigator,
                  stickyHeaderNavigator,
                  navigationElementService,
                  documentService,
                  userCurrentSettings,
                  urlGenerator,
                  shareService,
                  partnerService,
                  locationService,
                  trainingService,
                  trackingService,
                  authenticationManager,
                  offlineImagesService,
                  jiraService,
                  eFinderService,
                  mailManager,
                  phoneService)
        {
            _subProductService = pisService;
            _networkManager = networkManager;

            LoadSubProductLinksCommand = new DelegateCommand(async () =>
            {
                await LoadSubProductLinksAction();
            });

            ShowSubProductFilterCommand = new DelegateCommand(async () =>
            {
                await ShowSubProductFilterAction();
            });

            ShowSubProductCommad = new DelegateCommand<SubProductLinkInfo>(async (item) =>
            {
                await ShowSubProductAction(item);
            });
        }

        #endregion Ctor - Dispose

        #region Properties

        public DelegateCommand LoadSubProductLinksCommand { get; }

        public DelegateCommand ShowSubProductFilterCommand { get; }

        public DelegateCommand<SubProductLinkInfo> ShowSubProductCommad { get; }

        #endregion

        #region Life Cycle

        public override async Task OnNavigatedTo(object parameter)
        {
            await base.OnNavigatedTo(parameter);
            // Clears the open guard on every navigation to this view model, so an open that never
            // reached its reset does not block later taps.
            _hasOpenActionStarted = false;
        }

        #endregion Life Cycle

        #region Content properties

        /// <summary>
        /// These events are stored by name in WeakEventManager and raised by name through
        /// InvokeHandlers.
        /// </summary>
        public event EventHandler SubProductLinkItemsChanging
        {
            add => WeakEventManager.WeakSubscribe(value, nameof(SubProductLinkItemsChanging));
            remove => WeakEventManager.Unsubscribe(value.Target, nameof(SubProductLinkItemsChanging));
        }

        public event EventHandler SubProductLinkItemsChanged
        {
            add => WeakEventManager.WeakSubscribe(value, nameof(SubProductLinkItemsChanged));
            remove => WeakEventManager.Unsubscribe(value.Target, nameof(SubProductLinkItemsChanged));
        }

        public event EventHandler<string> LoadingLinkItemsFailed
        {
            add => WeakEventManager.WeakSubscribe<string>(value, nameof(LoadingLinkItemsFailed));
            remove => WeakEventManager.Unsubscribe(value.Target, nameof(LoadingLinkItemsFailed));
        }

        /// <summary>
        /// Every assignment raises SubProductLinkItemsChanged, even when the same list is assigned
        /// again; changes made inside the list raise nothing.
        /// </summary>
        public IList<SubProductLinkInfo> SubProductLinkItems
        {
            get => _subProductLinkItems;
            private set
            {
                _subProductLinkItems = value;
                WeakEventManager.InvokeHandlers(nameof(SubProductLinkItemsChanged), this);
            }
        }

        /// <summary>
        /// Precondition for loading and opening: the product CID is known and the network is
        /// connected.
        /// </summary>
        private bool CanShowSubProducts => IsProductCidKnown && _networkManager.IsConnected;

        #endregion

        #region Actions and Mehthods

        private async Task LoadSubProductLinksAction()
        {
            if (CanShowSubProducts)
            {
                await GetSubProductLinks();
            }
            else
            {
                OnNoConnection();
            }
        }

        /// <summary>
        /// An exception from the request or a null response ends as an empty list, so a failed
        /// fetch is reported with the no-products message, not the no-connection one.
        /// </summary>
        private async Task GetSubProductLinks()
        {
            IEnumerable<SubProductLinkInfo> productLinkItems;

            try
            {
                // Listeners hear that a request is starting before the first await.
                WeakEventManager.InvokeHandlers(nameof(SubProductLinkItemsChanging), this);

                var productLinkServiceResponse = await _subProductService.GetLinksAsync(ProductCid, DefaultSubProductLinksNumber);

                productLinkItems = productLinkServiceResponse ?? Enumerable.Empty<SubProductLinkInfo>();
            }
            catch (Exception)
            {
                productLinkItems = Enumerable.Empty<SubProductLinkInfo>();
            }

            // ToList means the property holds a non-null, mutable list after every load.
            SubProductLinkItems = productLinkItems.ToList();

            if (!SubProductLinkItems.Any())
            {
                OnNoLinkItems();
            }
        }

        /// <summary>
        /// The guard is checked before connectivity, so a tap during an open does not report no
        /// connection.
        /// </summary>
        private async Task ShowSubProductFilterAction()
        {
            if (_hasOpenActionStarted)
            {
                return;
            }

            if (!CanShowSubProducts)
            {
                OnNoConnection();

                return;
            }

            _hasOpenActionStarted = true;

            await Navigator.ShowView(NavigationTypeKey.ProductFamily, ProductCid);

            _hasOpenActionStarted = false;
        }

        /// <summary>
        /// A null item is ignored. The sub-product is fetched first, a null result opens and tracks
        /// nothing, and an exception is reported as no connection.
        /// </summary>
        private async Task ShowSubProductAction(SubProductLinkInfo item)
        {
            if (item == null || _hasOpenActionStarted)
            {
                return;
            }

            if (!CanShowSubProducts)
            {
                OnNoConnection();

                return;
            }

            _hasOpenActionStarted = true;

            try
            {
                // Wraps the service in a PisServiceErrorDisplayDecorator with a NotOnlineMessage,
                // built anew on each tap.
                var errorDecoratedService = new PisServiceErrorDisplayDecorator(_subProductService, new NotOnlineMessage());
                var subProduct = await errorDecoratedService.GetSubProductAsync(item.Id);

                if (subProduct != null)
                {
                    // The analytics event is sent only after the fetch returned a sub-product, and
                    // before navigating.
                    GoogleAnalyticsGateway.TrackAction(Actions.ClickSubProductLink, subProduct.Id);

                    await Navigator.ShowView(NavigationTypeKey.SubProductDetails, subProduct);
                }
            }
            catch (Exception)
            {
                OnNoConnection();
            }

            // Reached after success and after a caught exception, so the guard is released in both
            // cases.
            _hasOpenActionStarted = false;
        }

        /// <summary>
        /// Empties the current list in place, which raises no SubProductLinkItemsChanged, then
        /// reports the no-connection text.
        /// </summary>
        private void OnNoConnection()
        {
            SubProductLinkItems?.Clear();

            WeakEventManager.InvokeHandlers(nameof(LoadingLinkItemsFailed), this, "ProductFamilyPage_NoConnection2".Localize());
        }

        private void OnNoLinkItems()
        {
            WeakEventManager.InvokeHandlers(nameof(LoadingLinkItemsFailed), this, "ProductFamilyPage_NoProducts2".Localize());
        }

        #endregion
    }
}

/*
 * View model for a product line, passing all services to SubProductLinkingViewModel and keeping
 * the sticky header navigator to build product models. ShowProductCommand takes a
 * NavigationElement, awaits CreateProductModel and stores the result in ProductContext. The setter
 * of ProductContext raises ProductContextChanged through the weak event manager, and subscribers
 * then read ProductContext for the new model.
 */
using System;
using VelbeVik.Navigator;
using VelbeVik.Services.Authentication;
using VelbeVik.Services.Document;
using VelbeVik.Services.EFinder;
using VelbeVik.Services.Image;
using VelbeVik.Services.Interfaces;
using VelbeVik.Services.Jira;
using VelbeVik.Services.Location;
using VelbeVik.Services.Mail;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Network;
using VelbeVik.Services.Partner;
using VelbeVik.Services.Phone;
using VelbeVik.Services.Pis;
using VelbeVik.Services.Share;
using VelbeVik.Services.Training;
using VelbeVik.Services.Tracking;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Utilities.Url;
using VelbeVik.SubViews.Products.SubProduct;
using Autofac;

namespace VelbeVik.SubViews.Products
{
    public class ProductLineViewModel : SubProductLinkingViewModel
    {
        private readonly IStickyHeaderNavigator _headerNavigator;
        private object _productContext;

        public DelegateCommand ShowProductCommand { get; }

        public ProductLineViewModel(INavigator navigator, IStickyHeaderNavigator stickyHeaderNavigator, INavigationElementService navigationElementService,
            IDocumentService documentService, IUserCurrentSettings userCurrentSettings,
            IUrlGenerator urlGenerator, IShareService shareService,
            IPartnerService partnerService, ILocationService locationService,
            ITrainingService trainingService, ITrackingService trackingService,
            IAuthenticationManager authenticationManager, IPisService pisService,
            INetworkManager networkManager, IOfflineImagesService offlineImagesService,
            IJiraService jiraService, IEFinderService eFinderService, IMailManager mailManager, IPhoneService phoneService) :
            base(navigator, stickyHeaderNavigator, navigationElementService, documentService,
                userCurrentSettings, pisService, networkManager, urlGenerator, shareService, partnerService,
                locationService, trainingService, trackingService, authenticationManager,
                offlineImagesService, jiraService, eFinderService, mailManager, phoneService)
        {
            _headerNavigator = stickyHeaderNavigator;

            // The typed command is exposed through the non-generic DelegateCommand property type.
            ShowProductCommand = new DelegateCommand<NavigationElement>(ShowProductAction);
        }

        public event EventHandler ProductContextChanged
        {
            add => WeakEventManager.WeakSubscribe(value, nameof(ProductContextChanged));
            // Removal is keyed by the handler's Target object rather than by the delegate.
            remove => WeakEventManager.Unsubscribe(value.Target, nameof(ProductContextChanged));
        }

        /// <summary>
        /// Nothing awaits this async void method; ProductContext changes only after
        /// CreateProductModel completes.
        /// </summary>
        private async void ShowProductAction(NavigationElement obj)
        {
            ProductContext = await _headerNavigator.CreateProductModel(obj);
        }

        public object ProductContext {
            get => _productContext;
            set
            {
                // The event is raised on every assignment, even when the value is unchanged.
                _productContext = value;
                WeakEventManager.InvokeHandlers(nameof(ProductContextChanged), this);
            }
        }
    }
}

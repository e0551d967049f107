/*
 * View model for the service offering page. It passes all its services to BaseProductViewModel and
 * also keeps the sticky-header navigator. ShowProductCommand uses that navigator to build a
 * product model for a chosen NavigationElement. Storing that model in ProductContext raises
 * ProductContextChanged, which the view listens to in order to rebuild its product sections.
 * OnNavigatedTo replaces Description with the application details' description when the content
 * item has one.
 */
using VelbeVik.Navigator;
using VelbeVik.Services.Authentication;
using VelbeVik.Services.ContentItem;
using VelbeVik.Services.Document;
using VelbeVik.Services.EFinder;
using VelbeVik.Services.Image;
using VelbeVik.Services.Interfaces;
using VelbeVik.Services.Jira;
using VelbeVik.Services.Location;
using VelbeVik.Services.Mail;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Partner;
using VelbeVik.Services.Phone;
using VelbeVik.Services.Share;
using VelbeVik.Services.Tracking;
using VelbeVik.Services.Training;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Utilities.Url;
using System;
using System.Threading.Tasks;

namespace VelbeVik.SubViews.Products
{
    public class ServiceOfferingViewModel : BaseProductViewModel
    {
        /// <summary>
        /// The same sticky-header navigator is also handed to the base constructor.
        /// </summary>
        readonly IStickyHeaderNavigator _navigator;

        public DelegateCommand ShowProductCommand { get; }

        public ServiceOfferingViewModel(INavigator navigator,
                             IStickyHeaderNavigator stickyHeaderNavigator,
                             INavigationElementService navigationElementService,
                             IDocumentService documentService,
                             IUserCurrentSettings userCurrentSettings,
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
                             IPhoneService phoneService
                             ) : base(navigator, stickyHeaderNavigator, navigationElementService, documentService, userCurrentSettings, urlGenerator, shareService, partnerService, locationService, trainingService, trackingService, authenticationManager, offlineImagesService, jiraService, eFinderService, mailManager, phoneService)
        {
            _navigator = stickyHeaderNavigator;
            // The property is typed as DelegateCommand but holds a
            // DelegateCommand<NavigationElement>, so the command parameter must be a
            // NavigationElement.
            ShowProductCommand = new DelegateCommand<NavigationElement>(ShowProductCommandAction);
        }

        /// <summary>
        /// Assigning ProductContext after the await raises ProductContextChanged, so the view
        /// updates only once the model has been created.
        /// </summary>
        async void ShowProductCommandAction(NavigationElement obj)
        {
            ProductContext = await _navigator.CreateProductModel(obj);
        }

        public override async Task OnNavigatedTo(object parameter)
        {
            // Base handling runs first; Element is read only after it finishes.
            await base.OnNavigatedTo(parameter);

            // Without application details, Description is left as it is.
            if (Element.ContentItem?.ApplicationDetails == null)
            {
                return;
            }

            ApplicationDetailsItem applicationDetails = Element.ContentItem.ApplicationDetails;
            Description = applicationDetails.Description;
        }

        object _productContext;
        /// <summary>
        /// Handlers are held by WeakEventManager under the event's name; removal goes by the
        /// handler's target object.
        /// </summary>
        public event EventHandler ProductContextChanged
        {
            add => WeakEventManager.WeakSubscribe(value, nameof(ProductContextChanged));
            remove => WeakEventManager.Unsubscribe(value.Target, nameof(ProductContextChanged));
        }

        public object ProductContext
        {
            get => _productContext;
            set
            {
                _productContext = value;
                // Raised on every assignment, including null or the same value; the view decides
                // whether the new context can be shown.
                WeakEventManager.InvokeHandlers(nameof(ProductContextChanged), this);
            }
        }
    }
}

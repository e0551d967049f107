/*
 * Screen model for a single product, built from ProductLineViewModel. Its only code is the
 * constructor, which passes on the services it is given, so all behaviour comes from the base
 * class and the services.
 */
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
using VelbeVik.Services.Utilities.Url;

namespace VelbeVik.SubViews.Products
{
    /// <summary>
    /// Screen model for a single product. As a product line model it can also pick a related
    /// product; the product line view shows it as its own product context.
    /// </summary>
    public class ProductViewModel : ProductLineViewModel
    {
        /// <summary>
        /// Hands all nineteen services to the base constructor in the same order they arrive. A
        /// change to the base constructor's signature must be mirrored here, and a new dependency
        /// has to be added both to this parameter list and to the base call.
        /// </summary>
        public ProductViewModel(INavigator navigator, IStickyHeaderNavigator stickyHeaderNavigator, INavigationElementService navigationElementService,
            IDocumentService documentService, IUserCurrentSettings userCurrentSettings,
            IUrlGenerator urlGenerator, IShareService shareService,
            IPartnerService partnerService, ILocationService locationService,
            ITrainingService trainingService, ITrackingService trackingService,
            IAuthenticationManager authenticationManager, IPisService pisService,
            INetworkManager networkManager, IOfflineImagesService offlineImagesService,
            IJiraService jiraService, IEFinderService eFinderService, IMailManager mailManager, IPhoneService phoneService) :
            base(navigator, stickyHeaderNavigator, navigationElementService, documentService,
                userCurrentSettings, urlGenerator, shareService, partnerService,
                locationService, trainingService, trackingService, authenticationManager, pisService,
                networkManager, offlineImagesService, jiraService, eFinderService, mailManager, phoneService)
        {
        }
    }
}

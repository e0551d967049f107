/*
 * Industry-page view model built on the shared product view model: it records page views for
 * tracking and analytics and decides whether the documents section is shown. The constructor sets
 * that visibility from the current sticky-header root and the user's settings, and OnNavigatedTo
 * can then turn it off for software-update categories. ShowMoreDocumentsAction loads every
 * document for the current element in the user's language and opens the product documents view
 * with them.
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
using VelbeVik.Services.Partner;
using VelbeVik.Services.Phone;
using VelbeVik.Services.Share;
using VelbeVik.Services.Tracking;
using VelbeVik.Services.Training;
using VelbeVik.Services.Utilities.Url;
using DRAVEVIO.DRASALIN.Common.Gateways;
using DRAVEVIO.DRASALIN.Common.Helper;
using DRAVEVIO.DRASALIN.Common.Utilities.GoogleAnalytics;
using DRAVEVIO.DRASALIN.CommunicationModel.Enum;
using VelbeVik.SubViews.Products;
using System.Linq;
using System.Threading.Tasks;

namespace VelbeVik.SubViews.Industry
{
    public class IndustryViewModel : BaseProductViewModel
    {
        /// <summary>
        /// Plain auto-property, so setting it raises no change notification of its own;
        /// IndustryView reads it when its binding changes.
        /// </summary>
        public bool IsDocumentsSectionVisible { get; set; }

        public IndustryViewModel(INavigator navigator, IStickyHeaderNavigator stickyHeaderNavigator, INavigationElementService navigationElementService, IDocumentService documentService, IUserCurrentSettings userCurrentSettings, IUrlGenerator urlGenerator, IShareService shareService, IPartnerService partnerService, ILocationService locationService, ITrainingService trainingService, ITrackingService trackingService, IAuthenticationManager authenticationManager, IOfflineImagesService offlineImagesService, IJiraService jiraService, IEFinderService eFinderService, IMailManager mailManager, IPhoneService phoneService) : base(navigator, stickyHeaderNavigator, navigationElementService, documentService, userCurrentSettings, urlGenerator, shareService, partnerService, locationService, trainingService, trackingService, authenticationManager, offlineImagesService, jiraService, eFinderService, mailManager, phoneService)
        {
            trackingService.TrackEvent(EventsToTrack.DisplayedIndustryPage.GetDescription());
            var rootNavigationKey = stickyHeaderNavigator.CurrentRootName;
            // True for any root other than myProducts; under myProducts it follows the user's
            // DocumentsEnabled setting.
            IsDocumentsSectionVisible = rootNavigationKey != "myProducts" || userCurrentSettings.DocumentsEnabled;
        }

        public override async Task OnNavigatedTo(object parameter)
        {
            // Base navigation runs first, so the check below can still override the visibility set
            // in the constructor.
            await base.OnNavigatedTo(parameter);

            if (parameter is NavigationElement navElement)
            {
                GoogleAnalyticsGateway.TrackAction(Actions.DisplayedIndustryName, navElement.ContentKey);
                // This step only ever hides the section; other content types keep the
                // constructor's value.
                if (navElement.ContentItem.Type == ContentType.SoftwareUpdatesCategory)
                {
                    IsDocumentsSectionVisible = false;
                }
            }
        }

        protected override async void ShowMoreDocumentsAction()
        {
            var productDocumentsItem = new ProductDocumentsItem(Element.ContentItem.Key, Element.ContentItem.Title);
            // Fetched by the element's content key in the current language, then copied to a list
            // before navigation.
            var docs = DocumentService.GetDocuments(Element.ContentItem.Key, UserCurrentSettings.Language);

            productDocumentsItem.Documents = docs.ToList();
            await Navigator.ShowView(NavigationTypeKey.ProductDocuments, productDocumentsItem, true, true, false, false);
        }
    }
}

/*
 * View model for the install base page. It passes every service it receives to
 * BaseProductViewModel and adds a command that opens a link in the browser. After base navigation,
 * it copies the description and service solutions from the element's application details.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using VelbeVik.Services.Authentication;
using VelbeVik.Services.Document;
using VelbeVik.Services.EFinder;
using VelbeVik.Services.Image;
using VelbeVik.Services.CaseStudies;
using VelbeVik.Services.Interfaces;
using VelbeVik.Services.Jira;
using VelbeVik.Services.Location;
using VelbeVik.Services.Mail;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Partner;
using VelbeVik.Services.Phone;
using VelbeVik.Services.Share;
using VelbeVik.Services.Training;
using VelbeVik.Services.Tracking;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Utilities.Url;
using VelbeVik.Navigator;

namespace VelbeVik.SubViews.Products
{
    public class InstallBaseViewModel : BaseProductViewModel
    {
        /// <summary>
        /// Takes seventeen services, all passed to the base in the same order.
        /// </summary>
        public InstallBaseViewModel(
            INavigator navigator,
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
        ) : base(navigator,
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
            // The command takes the URL as its string parameter.
            OpenLinkCommand = new DelegateCommand<string>(OpenLinkCommandAction);
        }

        public DelegateCommand OpenLinkCommand { get; }
        public IEnumerable<string> ServiceSolutions { get; private set; }

        private void OpenLinkCommandAction(string url)
        {
            // A null or empty URL does nothing.
            if (!string.IsNullOrEmpty(url))
            {
                Navigator.ShowBrowser(url, true);
            }
        }

        public override async Task OnNavigatedTo(object parameter)
        {
            // Base navigation completes first; Element is read only afterwards.
            await base.OnNavigatedTo(parameter);

            // A missing content item or missing application details leaves Description and
            // ServiceSolutions untouched, so ServiceSolutions can stay null.
            var applicationDetails = Element.ContentItem?.ApplicationDetails;
            if (applicationDetails == null)
            {
                return;
            }

            Description = applicationDetails.Description;
            ServiceSolutions = applicationDetails.ServiceSolutions;
        }
    }
}

/*
 * Opens social media and online service pages, preferring an installed app and falling back to a
 * browser, and composes a mail that shares the app. Every link and address is read from the app
 * configuration by key. Most actions send a tracking event first. The user's language picks
 * regional addresses for Italian and Hindi, and the user's country adds an address list for China.
 */
using System.Threading.Tasks;
using VelbeVik.Navigator;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.Language;
using VelbeVik.Services.Mail;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Share;
using VelbeVik.Services.StartupAndConfig;
using VelbeVik.Services.Tracking;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Utilities.Messaging;
using DRAVEVIO.DRASALIN.Common.Helper;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;

namespace VelbeVik.VmServices.SocialMedia
{
    public class SocialMediaService : ISocialMediaService
    {
        private readonly INavigator _navigator;
        private readonly IMailManager _mailManager;
        private readonly IExternalAppOpener _appOpener;
        private readonly ITrackingService _trackingService;
        private readonly Services.Interfaces.IUserCurrentSettings _userCurrentSettings;
        protected readonly IPopupManager _popupManager;

        public SocialMediaService(ITrackingService trackingService,
            IExternalAppOpener externalAppOpener,
            INavigator navigator,
            IMailManager mailManager,
            Services.Interfaces.IUserCurrentSettings userCurrentSettings,
            IPopupManager popupManager)
        {
            _navigator = navigator;
            _mailManager = mailManager;
            _appOpener = externalAppOpener;
            _trackingService = trackingService;
            _userCurrentSettings = userCurrentSettings;
            _popupManager = popupManager;
        }

        public async Task OpenApplicationAsync(string link, string fallbackAddress)
        {
            // The link goes to the external app opener only if the opener reports it can open it;
            // otherwise the navigator shows the fallback address in a browser.
            if (await _appOpener.CanOpenUri(link))
            {
                await _appOpener.OpenUri(link);
            }
            else
            {
                await _navigator.ShowBrowser(fallbackAddress, true);
            }
        }
        public string GetLinkOrAddress(string key)
        {
            // Each lookup creates and disposes its own unit of work, so a launch method that reads
            // two keys opens two.
            using (var unitOfWork = Resolver.Resolve<IUnitOfWorkFactory>().Create())
            {
                var appConfigRepository = new AppConfigRepository(unitOfWork);
                return appConfigRepository.GetStaticAddressByKey(key);
            }
        }

        public async Task LaunchFacebookAsync()
        {
            _trackingService.TrackEvent(EventsToTrack.FacebookOpen.GetDescription());
            string fallbackAddress;
            // Only the browser fallback is localized here; the app link is the same for every
            // language.
            if (LocalizationUtil.CompareToString(Languages.Italian, _userCurrentSettings.Language))
            {
                fallbackAddress = GetLinkOrAddress("FacebookItalyWebAddress");
            }
            else if (LocalizationUtil.CompareToString(Languages.Hindi, _userCurrentSettings.Language))
            {
                fallbackAddress = GetLinkOrAddress("FacebookIndiaWebAddress");
            }
            else
            {
                fallbackAddress = GetLinkOrAddress("FacebookWebAddress");
            }
            await OpenApplicationAsync(GetLinkOrAddress("FacebookLink"), fallbackAddress);
        }
        public async Task LaunchLinkedInAsync()
        {
            _trackingService.TrackEvent(EventsToTrack.LinkedInOpen.GetDescription());

            // For Italian, the app link itself becomes the Italian web address, while the fallback
            // stays the general one.
            var linkedInLink = LocalizationUtil.CompareToString(Languages.Italian, _userCurrentSettings.Language)
                ? GetLinkOrAddress("LinkedInItalyWebAddress")
                : GetLinkOrAddress("LinkedInLink");

            await OpenApplicationAsync(linkedInLink, GetLinkOrAddress("LinkedInWebAddress"));
        }

        public async Task LaunchTwitterAsync()
        {
            _trackingService.TrackEvent(EventsToTrack.TwitterOpen.GetDescription());

            await OpenApplicationAsync(GetLinkOrAddress("TwitterLink"), GetLinkOrAddress("TwitterWebAddress"));
        }

        public async Task LaunchYoutubeAsync()
        {
            _trackingService.TrackEvent(EventsToTrack.YoutubeOpen.GetDescription());

            var youtubeLink = LocalizationUtil.CompareToString(Languages.Italian, _userCurrentSettings.Language)
                ? GetLinkOrAddress("YoutubeItalyWebAddress")
                : GetLinkOrAddress("YoutubeLink");

            await OpenApplicationAsync(youtubeLink, GetLinkOrAddress("YoutubeWebAddress"));
        }

        public async Task LaunchWeChatAsync()
        {
            // Navigates to a view inside the app instead of an external link, and sends no
            // tracking event.
            await _navigator.ShowView(NavigationTypeKey.ShowWeChatView);
        }

        public async Task LaunchOnlineServiceAsync()
        {
            // Sends no tracking event, unlike the social launches.
            await OpenApplicationAsync(GetLinkOrAddress("OnlineServiceLink"), GetLinkOrAddress("OnlineServiceAddress"));
        }

        public async Task ShareAppMailAsync()
        {
            _trackingService.TrackEvent(EventsToTrack.ShareAppViaEmail.GetDescription());

            var textBody = "Share_App_Via_Mail_Text".Localize();
            var htmlBody = "Share_App_Via_Mail_HTML".Localize();
            // HTML is used only when the mail manager supports it and the localized text is
            // neither empty nor equal to its own key, which this check treats as a missing
            // translation. In every other case the plain text body is sent.
            var mailBody = _mailManager.IsHtmlSupported
                ? (!string.IsNullOrEmpty(htmlBody) && !htmlBody.Equals("Share_App_Via_Mail_HTML")
                    ? htmlBody
                    : textBody)
                : textBody;
            // The first address list is empty. The second holds one fixed address only when the
            // user's country compares equal to China, and is null otherwise.
            var mailSent = await _mailManager.ComposeMail(new string[] { }, (LocalizationUtil.CompareToString(Countries.China, _userCurrentSettings.Country))
                ? new string[] { "support-hotline@company.example" }
                : null,
                "Share_App_Via_Mail_Subject".Localize(), mailBody);

            // A false result from the mail manager shows a localized alert, and nothing is
            // retried.
            if (!mailSent)
            {
                await _popupManager.DisplaySimpleAlert("MailManager_MailCantBeSent_Popup".Localize());
            }
        }
    }
}

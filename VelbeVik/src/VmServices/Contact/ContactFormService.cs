/*
 * Builds a contact form from the stored content version, the logged-in user, the platform, the
 * current country and language and the app version. It then sends the form as JSON to either the
 * feedback or the service desk address. Both senders share one post routine, which reports
 * failures to the error tracker and rethrows them to the caller.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using VelbeVik.Services.Authentication;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.ClientSettings;
using VelbeVik.Services.Download;
using VelbeVik.Services.Interfaces;
using VelbeVik.Services.Network;
using VelbeVik.Services.Utilities.Url;
using DRAVEVIO.DRASALIN.Common.Gateways;
using DRAVEVIO.DRASALIN.Common.Utilities.ErrorTracing;
using DRAVEVIO.DRASALIN.CommunicationModel.Model;
using Newtonsoft.Json;

namespace VelbeVik.VmServices.Contact
{
    public class ContactFormService : IContactFormService
    {
        private readonly IUrlGenerator _urlGenerator;
        private readonly IUnitOfWorkFactory _uowFactory;
        private readonly INetworkManager _networkManager;
        private readonly IDownloadService _downloadService;
        private readonly IUserCurrentSettings _userCurrentSettings;
        private readonly IAuthenticationManager _authenticationManager;

        public ContactFormService(IUrlGenerator urlGenerator, IUnitOfWorkFactory unitOfWorkFactory, INetworkManager networkManager, IDownloadService downloadService, IUserCurrentSettings userCurrentSettings, IAuthenticationManager authenticationManager)
        {
            _urlGenerator = urlGenerator;
            _uowFactory = unitOfWorkFactory;
            _networkManager = networkManager;
            _downloadService = downloadService;
            _userCurrentSettings = userCurrentSettings;
            _authenticationManager = authenticationManager;
        }

        public ContactForm CreateContactForm()
        {
            string contentVersion;
            // The unit of work is closed before the form is built, so it is held only for the
            // content version read.
            using (var uow = _uowFactory.Create())
            {
                var clientSettingsRepository = new ClientSettingsRepository(uow);
                contentVersion = clientSettingsRepository.GetString(ClientSettingType.LastContentVersion);
            }

            var form = new ContactForm
            {
                Date = DateTime.UtcNow,
                ApplicationName = "VelbeVik",
                AffectedUserName = _authenticationManager.LoggedInUserName,
                Platform = GetPlatformName(),
                Language = _userCurrentSettings.Language,
                Country = _userCurrentSettings.Country,
                ApplicationVersion = _networkManager.GetVersion(),
                ContentVersion = contentVersion
            };

            return form;
        }

        /// <summary>
        /// Only "iOS" and "Android" are told apart; every other runtime platform is reported as
        /// "Windows 10".
        /// </summary>
        private string GetPlatformName()
        {
            if (Xamarin.Forms.Device.RuntimePlatform == "iOS")
            {
                return "iOS";
            }

            if (Xamarin.Forms.Device.RuntimePlatform == "Android")
            {
                return "Android";
            }

            return "Windows 10";
        }

        public async Task SendFeedback(ContactForm form)
        {
            string address = _urlGenerator.GetFeedbackUploadUrl();
            await SendForm(address, form);
        }

        public async Task SendServiceDeskTicket(ContactForm form)
        {
            string address = _urlGenerator.GetServiceDeskTicketUploadUrl();
            await SendForm(address, form);
        }

        private async Task SendForm(string address, ContactForm form)
        {
            try
            {
                // The post bypasses the proxy and cannot be cancelled; a failure lands in the
                // catch below.
                await _downloadService.PostAsync(address, JsonConvert.SerializeObject(form), UrlType.NoProxy, CancellationToken.None);
            }
            catch (Exception e)
            {
                // The error report is built from the static network gateway rather than the
                // injected services, and its message is the full exception text.
                ErrorSenderGateway.Send(new ErrorTrackData(NetworkManagerGateway.GetVersion(), NetworkManagerGateway.GetApplicationId(), e.ToString(),
                    NetworkManagerGateway.GetCountryCode(), NetworkManagerGateway.GetLanguageCode(), NetworkManagerGateway.GetOsVersion(),
                    NetworkManagerGateway.GetDeviceModel(), NetworkManagerGateway.GetDeviceManufacturer()));
                // Rethrowing keeps the original stack, so callers still see the send fail after it
                // is reported.
                throw;
            }
        }
    }
}

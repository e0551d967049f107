/*
 * Files a problem report as a ticket in an issue tracker over HTTP. The tracker configuration is
 * read once from the app config store as JSON, cached along with its decrypted token, and reused
 * on later calls. The send method builds the ticket from the product and user details and posts it
 * with basic authentication when the network is connected. It returns true only on a 201 Created
 * reply. When offline, or when the request throws, it shows a no-connection alert and returns
 * false. Without a stored configuration it returns false and shows nothing.
 */
using DRAVEVIO.DRASALIN.Common.Enums;
using DRAVEVIO.DRASALIN.Common.Helper;
using DRAVEVIO.DRASALIN.CommunicationModel.Model;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.Jira.Models;
using VelbeVik.Services.Language;
using VelbeVik.Services.StartupAndConfig;
using VelbeVik.Services.Network;
using VelbeVik.Services.Utilities.Messaging;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using VelbeVik.Services.Utilities.Http;

namespace VelbeVik.Services.Jira
{
    public class JiraService : IJiraService
    {
        private readonly INetworkManager _networkManager;
        private readonly IPopupManager _popupManager;
        private readonly IUnitOfWorkFactory _unitOfWorkFactory;
        private readonly IHttpClientFactory _httpClientFactory;
        /// <summary>
        /// Filled by GetConfigurationDto. It stays null while no configuration is stored, so each
        /// call retries the lookup.
        /// </summary>
        private JiraConfiguration _configuration;
        /// <summary>
        /// Decrypted token, set together with _configuration. When it is empty, the request
        /// decrypts the stored token itself.
        /// </summary>
        private string _jiraToken;

        public JiraService(INetworkManager networkManager,
            IPopupManager popupManager, IUnitOfWorkFactory unitOfWorkFactory, IHttpClientFactory httpClientFactory)
        {
            _networkManager = networkManager;
            _popupManager = popupManager;
            _unitOfWorkFactory = unitOfWorkFactory;
            _httpClientFactory = httpClientFactory;
        }

        public async Task<bool> SendReportContentToJira(string productName, string productId, string problemDescription,
            string country, string language)
        {
            // Resource keys, localized only when the alert is shown.
            const string title = "Error_Title";
            const string okText = "Error_Ok";

            var configuration = GetConfigurationDto();
            if (configuration != null)
            {
                var jiraTicket = new JiraTicket
                {
                    fields = new Fields
                    {
                        project = new Project
                        {
                            id = configuration.ProjectId
                        },
                        issuetype = new Issuetype
                        {
                            id = configuration.IssueType
                        },
                        description = problemDescription,
                        summary = productId + " - " + productName,
                        customfield_11409 = productId,
                        customfield_11407 = country,
                        customfield_11408 = language
                    }
                };

                // When offline, the request is skipped and control falls through to the
                // no-connection alert.
                if (_networkManager.IsConnected)
                {
                    try
                    {
                        using (var httpClient = _httpClientFactory.GetHttpClient(userAgent: _networkManager.UserAgent))
                        {
                            // The credentials are username:token, ASCII-encoded and then
                            // Base64-encoded. The cached decrypted token is used if present;
                            // otherwise the stored encoded token is decrypted here.
                            httpClient.DefaultRequestHeaders.Authorization =
                                new AuthenticationHeaderValue("Basic", System.Convert.ToBase64String(
                                    System.Text.ASCIIEncoding.ASCII.GetBytes(
                                $"{configuration.JiraUsername}:{(string.IsNullOrEmpty(_jiraToken) ? EncryptionHelper.DecryptString(configuration.JiraEncodedToken) : _jiraToken)}")));

                            // Newtonsoft keeps property names unchanged, so the lower-case names
                            // in the model classes become the JSON field names.
                            using (var content = new StringContent(JsonConvert.SerializeObject(jiraTicket), Encoding.UTF8, "application/json"))
                            {
                                var post = await httpClient.PostAsync(configuration.JiraUrl, content);

                                // Only 201 Created counts as success. Any other status, including
                                // 200, returns false without an alert.
                                var success = post.StatusCode == System.Net.HttpStatusCode.Created;

                                if (!success)
                                {
                                    await post.Content.ReadAsStringAsync();
                                }
                                return success;
                            }
                        }
                    }
                    catch (System.Exception)
                    {
                        // ignored
                    }
                }
                // Reached when offline, or when building or sending the request threw. A non-201
                // reply has already returned before this point.
                await _popupManager.DisplayAlert(title.Localize(), "Error_NoConnection".Localize(), okText.Localize());
            }
            return false;
        }
        
        /// <summary>
        /// Lazily loads the configuration under AppConfigKey.JiraConfiguration and disposes the
        /// unit of work after the read. A missing or empty value leaves both caches unset and
        /// returns null, so the lookup is tried again next time.
        /// </summary>
        private JiraConfiguration GetConfigurationDto()
        {
            if (_configuration == null)
            {
                using (var unitOfWork = _unitOfWorkFactory.Create())
                {
                    var appConfigRepository = new AppConfigRepository(unitOfWork);
                    var setting = appConfigRepository.GetByKey(AppConfigKey.JiraConfiguration);
                    if (!string.IsNullOrEmpty(setting?.Value))
                    {
                        var configuration =
                            JsonConvert.DeserializeObject<JiraConfiguration>(setting.Value);
                        _configuration = configuration;
                        // If the JSON deserializes to null, the cache stays null and the decrypt
                        // call receives a null token.
                        _jiraToken = EncryptionHelper.DecryptString(configuration?.JiraEncodedToken);
                    }
                }
            }
            return _configuration;
        }
    }
}

/*
 * Stores and reads the user profile and a few per-user flags as client settings in the local
 * database, and maps profile selections to content keys. The profile is written with XmlSerializer
 * but read back by hand through LINQ to XML, so the element names in Deserialize must match the
 * names XmlSerializer writes for the profile. Each public method opens its own unit of work and
 * disposes it before returning. A save can target the update copy instead of the normal database.
 * Selected industry and relationship keys are turned into IDs through JSON lists in app config,
 * then into content keys through the content item repository.
 */
namespace VelbeVik.Services.UserProfile
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Threading.Tasks;
    using System.Xml.Linq;
    using System.Xml.Serialization;

    using DRAVEVIO.DRASALIN.Common.Enums;
    using VelbeVik.Services.BusinessStream;

    using DRAVEVIO.DRASALIN.CommunicationModel.Model.User;

    using Base.UnitOfWork;
    using ClientSettings;
    using ContentItem;
    using Interfaces;
    using Newtonsoft.Json;
    using StartupAndConfig;
    using Utilities;
    using Utilities.Messaging;

    public class UserProfileService : IUserProfileService
    {
        private readonly IMessenger _messenger;
        private readonly IUnitOfWorkFactory _unitOfWorkFactory;
        private readonly IUserCurrentSettings _userCurrentSettings;
        private readonly IBusinessStreamService _businessStreamService;

        public UserProfileService(IUnitOfWorkFactory unitOfWorkFactory, IMessenger messenger, IBusinessStreamService businessStreamService, IUserCurrentSettings userCurrentSettings)
        {
            _messenger = messenger;
            _unitOfWorkFactory = unitOfWorkFactory;
            _userCurrentSettings = userCurrentSettings;
            _businessStreamService = businessStreamService;
        }

        /// <summary>
        /// Serializes, stores, then sends UserProfileChanged, even when the stored text was
        /// unchanged and nothing was written.
        /// </summary>
        public async Task SaveProfile(UserProfile profile, bool updateInProgress = false, string lastModifiedDateToSet = null)
        {
            var serializedProfile = Serialize(profile);
            await StoreProfile(serializedProfile, updateInProgress, lastModifiedDateToSet);

            _messenger.Send(MessageKeys.UserProfileChanged);
        }

        private async Task StoreProfile(string serializedProfile, bool updateInProgress, string lastModifiedDateToSet)
        {
            // updateInProgress selects the update-copy unit of work, so the profile is written to
            // the update copy rather than the normal database.
            using (var uow = updateInProgress ? _unitOfWorkFactory.CreateForUpdateCopy() : _unitOfWorkFactory.Create())
            {
                var clientSettingsRepository = new ClientSettingsRepository(uow);
                // Writes only when the serialized XML differs from the stored string, so saving an
                // identical profile leaves the modification timestamp untouched.
                if (clientSettingsRepository.GetString(ClientSettingType.UserProfile, string.Empty) != serializedProfile)
                {
                    await clientSettingsRepository.InsertOrReplace(new ClientSetting(ClientSettingType.UserProfile, serializedProfile));
                    // A date string from the caller is stored as given. Otherwise the current UTC
                    // time is written in the sortable "s" pattern, yyyy-MM-ddTHH:mm:ss, with no
                    // zone marker.
                    await clientSettingsRepository.InsertOrReplace(new ClientSetting(ClientSettingType.LastProfileModifications, lastModifiedDateToSet ?? System.DateTime.UtcNow.ToString("s")));
                }
            }
        }

        private static string Serialize(UserProfile profile)
        {
            using (var sw = new StringWriter())
            {
                // Produces the XML text that StoreProfile compares and stores. The same profile
                // yields the same string, which is what the change check relies on.
                var serializer = new XmlSerializer(typeof(UserProfile));
                serializer.Serialize(sw, profile);
                return sw.ToString();
            }
        }

        /// <summary>
        /// Reads fields by element name instead of using XmlSerializer. Absent elements become
        /// empty strings, false or empty lists, so XML missing some elements still loads. Malformed
        /// XML throws from XDocument.Load.
        /// </summary>
        private static UserProfile Deserialize(string serializedProfile)
        {
            using (var sw = new StringReader(serializedProfile))
            {
                var xDocument = XDocument.Load(sw);
                var rootNode = xDocument.Root;
                if (rootNode == null)
                {
                    return new UserProfile();
                }

                return new UserProfile
                {
                    Company = ParseElement(rootNode.Element("Company")),
                    CompanyAddress = ParseElement(rootNode.Element("CompanyAddress")),
                    Country = ParseElement(rootNode.Element("Country")),
                    City = ParseElement(rootNode.Element("City")),
                    JobTitle = ParseElement(rootNode.Element("JobTitle")),
                    PhoneNumber = ParseElement(rootNode.Element("PhoneNumber")),
                    EmailAddress = ParseElement(rootNode.Element("EmailAddress")),
                    RatedTheApp = ParseBoolElement(rootNode.Element("RatedTheApp")),
                    RejectedAppRating = ParseBoolElement(rootNode.Element("RejectedAppRating")),
                    SelectedIndustryKeys = ParseCollection(rootNode.Element("SelectedIndustryKeys")),
                    SelectedRelationshipKeys = ParseCollection(rootNode.Element("SelectedRelationshipKeys")),
                    SelectedProductGroupKeys = ParseCollection(rootNode.Element("SelectedProductGroupKeys")),
                    RegisteredTrainings = ParseElement(rootNode.Element("RegisteredTrainings")),
                    FilterProducts = ParseBoolElement(rootNode.Element("FilterProducts"))
                };
            }
        }

        /// <summary>
        /// Takes the text of every child element whatever its name. For example, a
        /// SelectedIndustryKeys element holding two child elements with texts A and B gives [A, B].
        /// </summary>
        private static List<string> ParseCollection(XContainer collectionKeys)
        {
            var industryKeys = new List<string>();

            if (collectionKeys == null)
            {
                return industryKeys;
            }

            industryKeys.AddRange(collectionKeys.Elements().Select(element => element.Value));

            return industryKeys;
        }

        private static string ParseElement(XElement element)
        {
            return element?.Value ?? string.Empty;
        }

        /// <summary>
        /// bool.TryParse accepts "true" or "false" in any case. A null, absent or other value
        /// leaves result false.
        /// </summary>
        private static bool ParseBoolElement(XElement element)
        {
            var value = element?.Value;
            bool result;

            bool.TryParse(value, out result);
            return result;
        }

        public UserProfile GetCurrentProfile()
        {
            using (var uow = _unitOfWorkFactory.Create())
            {
                var clientSettingsRepository = new ClientSettingsRepository(uow);
                var element = clientSettingsRepository.Get(ClientSettingType.UserProfile);
                // A missing setting or blank value gives a new profile with an empty industry key
                // list, so GetSelectedIndustryContentKeys can call Contains on it.
                if (string.IsNullOrWhiteSpace(element?.Value))
                {
                    return new UserProfile { SelectedIndustryKeys = new List<string>() };
                }

                return Deserialize(element.Value);
            }
        }

        /// <summary>
        /// Writes a null value rather than deleting the row. GetCurrentProfile treats that as no
        /// profile and returns a default one.
        /// </summary>
        public async Task ClearLocalProfile()
        {
            using (var uow = _unitOfWorkFactory.Create())
            {
                var clientSettingsRepository = new ClientSettingsRepository(uow);
                await clientSettingsRepository.InsertOrReplace(new ClientSetting(ClientSettingType.UserProfile, null));
            }
        }

        public async Task SetDistributorConfigKeyValue(bool value)
        {
            await SetClientSettingType(value, ClientSettingType.DistributorKey);
        }

        /// <summary>
        /// Updates the existing row's value or builds a new row keyed by the setting type. The bool
        /// is stored as "True" or "False" through ToString.
        /// </summary>
        private async Task SetClientSettingType(bool settingValue, ClientSettingType clientSettingType)
        {
            using (var uow = _unitOfWorkFactory.Create())
            {
                var clientSettingsRepository = new ClientSettingsRepository(uow);
                var settings = clientSettingsRepository.Get(clientSettingType);
                if (settings != null)
                {
                    settings.Value = settingValue.ToString();
                }
                else
                {
                    settings = new ClientSetting { Value = settingValue.ToString(), Id = clientSettingType };
                }

                await clientSettingsRepository.InsertOrReplace(settings);
            }
        }

        public bool GetDistributorKey()
        {
            return GetClientSettingsKey(ClientSettingType.DistributorKey);
        }

        public async Task SetNoDownloadedPopOutKeyValue(bool value)
        {
            await SetClientSettingType(value, ClientSettingType.NoDownloadedPopOutKey);
        }

        public bool GetNoDownloadedPopOutKey()
        {
            return GetClientSettingsKey(ClientSettingType.NoDownloadedPopOutKey);
        }

        /// <summary>
        /// Returns false when the setting is missing or its value doesn't parse as a bool.
        /// </summary>
        private bool GetClientSettingsKey(ClientSettingType settingType)
        {
            var result = false;
            using (var uow = _unitOfWorkFactory.Create())
            {
                var clientSettingsRepository = new ClientSettingsRepository(uow);
                var settings = clientSettingsRepository.Get(settingType);
                if (settings != null)
                {
                    bool.TryParse(settings.Value, out result);
                }
            }

            return result;
        }

        /// <summary>
        /// The config key depends on the current business stream: Cpd reads ACPDIndustries and any
        /// other stream reads ABPDIndustries. The stored value is deserialized as a JSON list of
        /// industry items.
        /// </summary>
        private IEnumerable<IndustryItemDto> GetIndustriesDto()
        {
            using (var uow = _unitOfWorkFactory.Create())
            {
                var appConfigRepository = new AppConfigRepository(uow);

                var result = appConfigRepository.GetByKey(_businessStreamService.CurrentBusinessStream == BusinessStream.Cpd ? AppConfigKey.ACPDIndustries : AppConfigKey.ABPDIndustries);
                if (result == null)
                {
                    return Enumerable.Empty<IndustryItemDto>();
                }

                var deserializedResult = JsonConvert.DeserializeObject<IEnumerable<IndustryItemDto>>(result.Value).ToList();

                // When LocalizationUtil reports the user's country as matching Countries.CN, one
                // extra item with ID -1 is appended. Its ID is not null, so selecting it passes -1
                // on to the content repository.
                if (LocalizationUtil.CompareToString(Countries.CN, _userCurrentSettings.Country))
                {
                    deserializedResult = deserializedResult.Concat(
                        new List<IndustryItemDto>
                        {
                            new IndustryItemDto { ID = -1, Key = "IndustriesMarine", Value = "Industries_Marine" }
                        }).ToList();
                }
                return deserializedResult;
            }
        }

        /// <summary>
        /// Collects the IDs of industries whose Key appears in the profile's SelectedIndustryKeys
        /// and skips items with no ID. For example, keys [X, Y] against items X (ID 3) and Y (no
        /// ID) give [3]. The repository then turns those IDs into content keys.
        /// </summary>
        public IEnumerable<string> GetSelectedIndustryContentKeys()
        {
            var industries = GetIndustriesDto();
            var selectedIndustryIds = new List<int>();

            var currentProfile = GetCurrentProfile();
            foreach (var industry in industries)
            {
                if (currentProfile.SelectedIndustryKeys.Contains(industry.Key))
                {
                    if (industry.ID.HasValue)
                    {
                        selectedIndustryIds.Add(industry.ID.Value);
                    }
                }
            }

            using (var uow = _unitOfWorkFactory.Create())
            {
                var contentItemsRepository = new ContentItemRepository(uow);
                return contentItemsRepository.GetIndustriesContentKeys(selectedIndustryIds);
            }
        }

        private IEnumerable<RelationshipItemDto> GetRelationshipDto()
        {
            using (var uow = _unitOfWorkFactory.Create())
            {
                var appConfigRepository = new AppConfigRepository(uow);

                var result = appConfigRepository.GetByKey(AppConfigKey.Relationship);
                return result == null
                           ? Enumerable.Empty<RelationshipItemDto>()
                           : JsonConvert.DeserializeObject<IEnumerable<RelationshipItemDto>>(result.Value);
            }
        }

        /// <summary>
        /// Works like the industry lookup, but reads the Relationship config list and adds no
        /// country-specific item.
        /// </summary>
        public IEnumerable<string> GetSelectedRelationshipContentKeys()
        {
            var relationships = GetRelationshipDto();
            var profile = GetCurrentProfile();
            var selectedRelationshipIds = relationships.Where(
                relationship => profile.SelectedRelationshipKeys.Contains(relationship.Key) && relationship.ID.HasValue)
                .Select(relationship => relationship.ID.Value).ToList();

            using (var uow = _unitOfWorkFactory.Create())
            {
                var contentItemsRepository = new ContentItemRepository(uow);
                return contentItemsRepository.GetRelationshipContentKeys(selectedRelationshipIds);
            }
        }

        /// <summary>
        /// The setting holds the enum's integer value, and 0 is passed as the default. If the
        /// stored value can't be read as a number, the resulting FormatException starts a task,
        /// which is not awaited, to reset the setting to Disabled, and the method returns Disabled
        /// at once.
        /// </summary>
        public AutomaticUpdateType GetAutomaticUpdateType()
        {
            using (var uow = _unitOfWorkFactory.Create())
            {
                var clientSettingsRepository = new ClientSettingsRepository(uow);
                try
                {
                    return (AutomaticUpdateType)clientSettingsRepository.Get(ClientSettingType.AutomaticUpdate, 0);
                }
                catch (System.FormatException)
                {
                    Task.Run(async () => await SetAutomaticUpdateType(AutomaticUpdateType.Disabled));

                    return AutomaticUpdateType.Disabled;
                }
            }
        }

        public async Task SetAutomaticUpdateType(AutomaticUpdateType type)
        {
            using (var uow = _unitOfWorkFactory.Create())
            {
                var clientSettingsRepository = new ClientSettingsRepository(uow);
                // Writes the enum's integer as text, which is the form GetAutomaticUpdateType
                // reads back. It then sends a message so the menu buttons refresh.
                var settings = new ClientSetting { Value = ((int)type).ToString(), Id = ClientSettingType.AutomaticUpdate };
                await clientSettingsRepository.InsertOrReplace(settings);
            }

            _messenger.Send(MessageKeys.RefresHamburgerMenuButtons);
        }
    }
}

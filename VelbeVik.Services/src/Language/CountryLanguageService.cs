using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.StartupAndConfig;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Base.Repository;
using System.Threading.Tasks;
using DRAVEVIO.DRASALIN.Common.Enums;
using VelbeVik.Services.Utilities.Messaging;

namespace VelbeVik.Services.Language
{
    /// <summary>
    /// Service to handle language and country mappings
    /// </summary>
    public class CountryLanguageService : ICountryLanguageService
    {
        private readonly IUnitOfWorkFactory _uowFactory;
        private string _cachedCountryCode;
        private string _cachedLanguageCode;
        private Langage _cachedLanguage;

        /// <summary>
        /// A country listed here gets its mapped language even if that language is not in the
        /// country's available list.
        /// </summary>
        private static readonly IDictionary<Countries, Languages> DefaultLanguagesDictionary =
            new Dictionary<Countries, Languages>
            {
                {Countries.CH, Languages.dech},
                {Countries.DE, Languages.de},
                {Countries.TH, Languages.th},
                {Countries.CN, Languages.zh}
            };

        /// <summary>
        /// Initializes a new instance of the <see cref="CountryLanguageService" /> class.
        /// </summary>
        /// <param name="unitOfWorkFactory">The unit of work factory.</param>
        /// <param name="messenger">The messenger.</param>
        public CountryLanguageService(IUnitOfWorkFactory unitOfWorkFactory, IMessenger messenger)
        {
            _uowFactory = unitOfWorkFactory;

            // Only the language entry is cleared. The cache check requires a non-null entry, so
            // the next lookup reads the configuration again.
            messenger.Subscribe(this, MessageKeys.UpdateCompleted, m =>
            {
                _cachedLanguage = null;
            });
        }

        /// <summary>
        /// Gets the default country code. (nameof: ToString of a member that has aliases may give an alias.)
        /// </summary>
        public string DefaultCountryCode => nameof(Countries.GB);

        /// <summary>
        /// Gets the default language code.
        /// </summary>
        public string DefaultLanguageCode => nameof(Languages.en);

        /// <summary>
        /// Gets the global country code for the all languages tab.
        /// </summary>
        public string GlobalCountryCode => Countries.GP.ToString();

        /// <summary>
        /// Gets the language code for "All Languages" tab.
        /// </summary>
        public string GlobalLanguageCode => Languages.engp.ToString();

        /// <summary>
        /// Gets the default language for the country.
        /// </summary>
        /// <param name="countryCode">Country to check.</param>
        /// <param name="availableLanguages">Available languages for the country.</param>
        /// <returns>
        /// Default language code.
        /// </returns>
        public string GetDefaultLanguageForCountry(string countryCode, IEnumerable<string> availableLanguages)
        {
            var availableLanguagesList = availableLanguages.ToList();

            string defaultLanguageReturn;
            // The country code is converted to the enum before the lookup. Codes missing from this
            // table fall through to English or the first available language.
            if (DefaultLanguagesDictionary.ContainsKey(LocalizationUtil.ConvertStringToCountry(countryCode)))
            {
                defaultLanguageReturn = DefaultLanguagesDictionary[LocalizationUtil.ConvertStringToCountry(countryCode)].ToString();
            }
            else if (availableLanguagesList.Any(language => language.Equals(nameof(Languages.en), StringComparison.CurrentCultureIgnoreCase)))
            {
                defaultLanguageReturn = nameof(Languages.en);
            }
            else
            {
                // An empty list throws here. When called from GetLanguageConfig, that exception is
                // caught and null is returned.
                defaultLanguageReturn = availableLanguagesList.First();
            }

            return defaultLanguageReturn;
        }

        /// <summary>
        /// Gets the mappings.
        /// </summary>
        /// <param name="unitOfWorkFactory">The unit of work factory.</param>
        /// <returns>
        /// Mapping of country code to language codes
        /// </returns>
        public IDictionary<string, IEnumerable<string>> GetMappings(IUnitOfWorkFactory unitOfWorkFactory)
        {
            var returnResult = new Dictionary<string, IEnumerable<string>>();

            using (var uow = unitOfWorkFactory.Create())
            {
                var appConfigRepo = new AppConfigRepository(uow);
                var appConfigs = appConfigRepo.GetByKey(AppConfigKey.LanguageLocalizationMapping);

                try
                {
                    // A null or invalid value, or a duplicate country code in Add, throws into the
                    // empty catch. The caller then gets only the entries added so far, possibly
                    // none.
                    foreach (var country in ParseMappings(appConfigs?.Value).Countries)
                    {
                        returnResult.Add(country.Code, country.Languages.Select(l => l.Code).ToArray());
                    }
                }
                catch (Exception)
                {
                    // Intentionally empty, no map for you
                }
                
                return returnResult;
            }
        }

        /// <summary>
        /// Gets the language code prefix for sub product share link.
        /// </summary>
        /// <param name="country">input string country code.</param>
        /// <param name="language">input language code.</param>
        /// <returns>
        /// Language code prefix to use for share link on documents page.
        /// </returns>
        public string GetSubProductShareLangCodePrefix(string country, string language)
        {
            using (var uow = _uowFactory.Create())
            {
                var appConfigRepo = new AppConfigRepository(uow);
                var appConfigs = appConfigRepo.GetByKey(AppConfigKey.LanguageLocalizationMapping);

                if (appConfigs == null)
                {
                    return null;
                }

                var serializer = new XmlSerializer(typeof(LanguageMappingModel));
                // Unlike GetLanguageConfig, parse errors here are not caught and reach the caller.
                using (TextReader reader = new StringReader(appConfigs.Value))
                {
                    var mapping = (LanguageMappingModel)serializer.Deserialize(reader);
                    var shareLangCodePrefix = mapping.Countries.FirstOrDefault(c => c.Code.Equals(country, StringComparison.CurrentCultureIgnoreCase))
                        ?.Languages.FirstOrDefault(lng => lng.Code.Equals(language, StringComparison.CurrentCultureIgnoreCase))?.PisShareLinkLangCode;

                    // An empty attribute is treated the same as a missing one, so callers only
                    // need to check for null.
                    return string.IsNullOrEmpty(shareLangCodePrefix) ? null : shareLangCodePrefix;
                }
            }
        }

        /// <summary>
        /// The unit of work is disposed when the awaited read completes, not when the task is
        /// returned.
        /// </summary>
        public async Task<IList<LanguageItem>> GetAllLanguages()
        {
            using (var uow = _uowFactory.Create())
            {
                var repository = new Repository<LanguageItem>(uow);
                return await repository.GetAll();
            }
        }

        public async Task<IList<CountryItem>> GetAllCountries()
        {
            using (var uow = _uowFactory.Create())
            {
                var repository = new Repository<CountryItem>(uow);
                return await repository.GetAll();
            }
        }

        /// <summary>
        /// Determines whether [is hide partners visible] [the specified input country].
        /// </summary>
        /// <param name="countryCode">input country code.</param>        
        /// <param name="languageCode">input language code.</param>
        /// <returns>
        ///   <c>true</c> if [is hide partners visible] [the specified input country]; otherwise, <c>false</c>.
        /// </returns>
        public bool HidePartners(string countryCode, string languageCode = null)
        {
            // The flag methods all default to false when there is no configuration, no matching
            // country or language, or the XML is invalid. Each one reads the single cached
            // language entry.
            return GetLanguageConfig(countryCode, languageCode)?.HidePartners ?? false;
        }

        /// <summary>
        /// This method determines whether documents in the left product
        /// tree should be hidden.
        /// </summary>
        /// <param name="countryCode">input country code.</param>        
        /// <param name="languageCode">input language code.</param>
        /// <returns>true or false.</returns>
        public bool HideDocumentsForTopProduct(string countryCode, string languageCode = null)
        {
            return GetLanguageConfig(countryCode, languageCode)?.HideDocumentsForTopProductTree ?? false;
        }

        /// <summary>
        /// Determines whether [is offering tab visible] [the specified input country].
        /// </summary>
        /// <param name="countryCode">input country code.</param>        
        /// <param name="languageCode">input language code.</param>
        /// <returns>
        ///   <c>true</c> if [is offering tab visible] [the specified input country]; otherwise, <c>false</c>.
        /// </returns>
        public bool HideOfferingTab(string countryCode, string languageCode = null)
        {
            return GetLanguageConfig(countryCode, languageCode)?.HideOfferingTab ?? false;
        }

        /// <summary>
        /// Determines whether [is share button visible] [the specified input country].
        /// </summary>
        /// <param name="countryCode">input country code.</param>        
        /// <param name="languageCode">input language code.</param>
        /// <returns>
        ///   <c>true</c> if [is share button visible] [the specified input country]; otherwise, <c>false</c>.
        /// </returns>
        public bool HideShareButtonOnInternalDocumentsVisible(string countryCode, string languageCode = null)
        {
            return GetLanguageConfig(countryCode, languageCode)?.HideShareButtonOnInternalDocuments ?? false;
        }

        /// <summary>
        /// Determines whether [is service tab visible] [the specified input country].
        /// </summary>
        /// <param name="countryCode">input country code.</param>        
        /// <param name="languageCode">input language code.</param>
        /// <returns>
        ///   <c>true</c> if [is service tab visible] [the specified input country]; otherwise, <c>false</c>.
        /// </returns>
        public bool HideServiceTab(string countryCode, string languageCode)
        {
            return GetLanguageConfig(countryCode, languageCode)?.HideServiceShortcut ?? false;
        }

        public bool HidePrice(string countryCode, string languageCode)
        {
            return GetLanguageConfig(countryCode, languageCode)?.HidePrice ?? false;
        }

        /// <summary>
        /// Determines whether [is internal pardot shortcut visible] [the specified input country].
        /// </summary>
        /// <param name="countryCode">input country code.</param>        
        /// <param name="languageCode">input language code.</param>
        /// <returns>
        ///   <c>true</c> if [is internal pardot shortcut visible] [the specified input country]; otherwise, <c>false</c>.
        /// </returns>
        public bool HidePardotShortcut(string countryCode, string languageCode = null)
        {
            return GetLanguageConfig(countryCode, languageCode)?.HidePardotShortCutButton ?? false;
        }

        /// <summary>
        /// Determines whether [is event tab visible] [the specified country code].
        /// </summary>
        /// <param name="countryCode">input country code.</param>
        /// <param name="languageCode">input language code.</param>
        /// <returns>
        ///   <c>true</c> if [is event tab visible] [the specified country code]; otherwise, <c>false</c>.
        /// </returns>
        public bool HideEventsTab(string countryCode, string languageCode)
        {
            return GetLanguageConfig(countryCode, languageCode)?.HideEventSection ?? false;
        }

        /// <summary>
        /// Gets the mapped StoreUrl by language and store url.
        /// </summary>
        /// <param name="country">input string country code.</param>
        /// <param name="language">input language code.</param>
        /// <returns>
        /// Store url.
        /// </returns>
        public string GetStoreUrl(string country, string language)
        {
            using (var uow = _uowFactory.Create())
            {
                var appConfigRepo = new AppConfigRepository(uow);
                var appConfigs = appConfigRepo.GetByKey(AppConfigKey.LanguageLocalizationMapping);

                if (appConfigs == null)
                {
                    return null;
                }

                var serializer = new XmlSerializer(typeof(LanguageMappingModel));
                using (TextReader reader = new StringReader(appConfigs.Value))
                {
                    var mapping = (LanguageMappingModel)serializer.Deserialize(reader);
                    // The country is matched first, then the language within it. Either one
                    // missing gives null.
                    var storeurl = mapping.Countries.FirstOrDefault(c => c.Code.Equals(country, StringComparison.CurrentCultureIgnoreCase))
                        ?.Languages.FirstOrDefault(lng => lng.Code.Equals(language, StringComparison.CurrentCultureIgnoreCase))?.StoreUrl;

                    return string.IsNullOrEmpty(storeurl) ? null : storeurl;
                }
            }
        }

        private Langage GetLanguageConfig(string countryCode, string languageCode)
        {
            // The cache is keyed on the requested language code, which may be null, not on the
            // resolved default. A null result is never reused, so misses read the configuration
            // again every time.
            if (_cachedLanguage != null && string.Equals(_cachedLanguageCode, languageCode, StringComparison.InvariantCultureIgnoreCase) && string.Equals(_cachedCountryCode, countryCode, StringComparison.InvariantCultureIgnoreCase))
            {
                return _cachedLanguage;
            }

            AppConfiguration languageConfig;
            using (var uow = _uowFactory.Create())
            {
                var appConfigRepo = new AppConfigRepository(uow);
                var appConfigs = appConfigRepo.GetByKey(AppConfigKey.LanguageLocalizationMapping);
                languageConfig = appConfigs;
            }

            // A missing configuration or an empty country code returns before any parsing. Nothing
            // is cached in that case.
            if (languageConfig == null || string.IsNullOrEmpty(countryCode))
            {
                return null;
            }

            try
            {
                // SingleOrDefault throws on a duplicated country code, so a duplicate is handled
                // like invalid XML and gives null.
                var countryConfig = ParseMappings(languageConfig.Value).Countries.SingleOrDefault(x => x.Code.Equals(countryCode, StringComparison.CurrentCultureIgnoreCase));

                // If no country config found, return null
                if (countryConfig == null)
                {
                    return null;
                }

                // If no specific language passed in, return default settings for that country
                var chosenLanguageCode = languageCode;
                if (string.IsNullOrEmpty(languageCode))
                {
                    // With no language given, the country default applies. For example, "CH"
                    // resolves to "dech" through the default table.
                    chosenLanguageCode = GetDefaultLanguageForCountry(countryCode, countryConfig.Languages.Select(x => x.Code));
                }

                // The language entry is stored before the keys. A null entry stays uncached
                // because of the non-null check above.
                _cachedLanguage = countryConfig.Languages.SingleOrDefault(x => x.Code.Equals(chosenLanguageCode, StringComparison.CurrentCultureIgnoreCase));
                _cachedCountryCode = countryCode;
                _cachedLanguageCode = languageCode;

                return _cachedLanguage;
            }
            catch (Exception)
            {
                // Return null if the XML is invalid
                return null;
            }
        }

        /// <summary>
        /// A new serializer is built on every call. A null or malformed string throws and callers
        /// must catch it.
        /// </summary>
        private static LanguageMappingModel ParseMappings(string languageXmlMapping)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(LanguageMappingModel));
            using (TextReader reader = new StringReader(languageXmlMapping))
            {
                return (LanguageMappingModel)serializer.Deserialize(reader);
            }
        }
    }
}

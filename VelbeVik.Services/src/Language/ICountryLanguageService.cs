/*
 * Contract for country and language rules: default and global codes, country-to-language mappings,
 * the full lists of languages and countries, store URLs, and per-country flags for hiding
 * features. Each Hide method takes a country code and a language code. In five of them the
 * language code defaults to null, while HideServiceTab, HidePrice and HideEventsTab require it.
 */
using VelbeVik.Services.Base.UnitOfWork;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VelbeVik.Services.Language
{
    public interface ICountryLanguageService
    {
        string DefaultCountryCode { get; }

        string DefaultLanguageCode { get; }

        string GlobalCountryCode { get; }

        string GlobalLanguageCode { get; }

        /// <summary>
        /// Unlike the other members, this one takes an IUnitOfWorkFactory from the caller. It
        /// returns a dictionary from each string key to a sequence of strings.
        /// </summary>
        IDictionary<string, IEnumerable<string>> GetMappings(IUnitOfWorkFactory unitOfWorkFactory);

        Task<IList<LanguageItem>> GetAllLanguages();

        Task<IList<CountryItem>> GetAllCountries();

        bool HidePartners(string countryCode, string languageCode = null);

        bool HideDocumentsForTopProduct(string countryCode, string languageCode = null);

        bool HideOfferingTab(string countryCode, string languageCode = null);

        bool HideShareButtonOnInternalDocumentsVisible(string countryCode, string languageCode = null);

        bool HideServiceTab(string countryCode, string languageCode);

        bool HidePrice(string countryCode, string languageCode);

        bool HideEventsTab(string countryCode, string languageCode);

        bool HidePardotShortcut(string countryCode, string languageCode = null);

        string GetStoreUrl(string country, string language);

        /// <summary>
        /// The candidate languages come from the caller along with the country code, so the result
        /// depends on both.
        /// </summary>
        string GetDefaultLanguageForCountry(string countryCode, IEnumerable<string> availableLanguages);
        string GetSubProductShareLangCodePrefix(string country, string language);
    }
}

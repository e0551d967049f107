/*
 * Answers contact lookups by category and country from one list, loaded lazily from the
 * ContactInformation config entry. GetContactInfo is the only filter; GetLegacyContactInfo and
 * GetSupportInfo each take the first match it returns for their own category. The list is cached
 * in _contacts through the Contacts property and is read again only after InvalidateData clears
 * it.
 */
using System.Collections.Generic;
using System.Linq;
using DRAVEVIO.DRASALIN.Common.Enums;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using Newtonsoft.Json;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.Contact;
using VelbeVik.Services.StartupAndConfig;

namespace VelbeVik.Services.Language
{
    /// <summary>
    /// Contact information service for the default business. The contacts come with the content
    /// update, as the ContactInformation config entry: a JSON list of entries with Country (a code,
    /// "00" for every country), Category and the ContactData fields. Read once, until
    /// InvalidateData.
    /// </summary>
    public class CountryInfoService : ICountryInfoService
    {
        private const string AnyCountry = "00";
        private const string SupportEmailSubject = "Field Companion - Support Request";

        private List<CountryContact> _contacts;

        public IEnumerable<ContactData> GetContactInfo(ContactInfoCategory category, string countryCode)
        {
            var forCategory = Contacts.Where(c => c.Category == category).ToList();
            // A country with entries of its own replaces the catch-all entries entirely. For
            // example, for CustomerSupport and "SE", the entries marked "SE" are returned if there
            // are any, otherwise those marked "00", otherwise an empty list.
            var forCountry = forCategory.Where(c => c.Country == countryCode).ToList();
            return (forCountry.Any() ? forCountry : forCategory.Where(c => c.Country == AnyCountry)).ToList();
        }

        public ContactInfo GetLegacyContactInfo(string countryCode, bool internalInfo = false)
        {
            // The result is null when neither the country nor the catch-all has a customer-support
            // entry.
            var contact = GetContactInfo(ContactInfoCategory.CustomerSupport, countryCode).FirstOrDefault();
            return contact == null ? null : new ContactInfo { EmailAddress = contact.EmailAddress, Lines = contact.Lines, PhoneNumber = contact.PhoneNumber };
        }

        public SupportInfo GetSupportInfo(string countryCode)
        {
            // To is null when no service-desk entry matches; the subject is fixed and the body is
            // empty.
            return new SupportInfo
            {
                To = GetContactInfo(ContactInfoCategory.Servicedesk, countryCode).FirstOrDefault()?.EmailAddress,
                Subject = SupportEmailSubject,
                Body = string.Empty
            };
        }

        public void InvalidateData()
        {
            _contacts = null;
        }

        public bool HasLegacyFormat => false;

        /// <summary>
        /// The first read after construction or InvalidateData opens a unit of work and parses the
        /// config entry; later reads reuse the list.
        /// </summary>
        private List<CountryContact> Contacts => _contacts ?? (_contacts = LoadContacts());

        private static List<CountryContact> LoadContacts()
        {
            using (var uow = Resolver.Resolve<IUnitOfWorkFactory>().Create())
            {
                var json = new AppConfigRepository(uow).GetByKey(AppConfigKey.ContactInformation)?.Value;
                // A missing entry or an empty value gives an empty list, so lookups return nothing
                // instead of throwing.
                return string.IsNullOrEmpty(json) ? new List<CountryContact>() : JsonConvert.DeserializeObject<List<CountryContact>>(json);
            }
        }

        private class CountryContact : ContactData
        {
            public string Country { get; set; }

            public ContactInfoCategory Category { get; set; }
        }
    }
}

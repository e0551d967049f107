/*
 * Contract for per-country contact and support data, looked up by country code. GetContactInfo
 * also takes a ContactInfoCategory. GetLegacyContactInfo has an internalInfo flag that defaults to
 * false. HasLegacyFormat reports which format applies.
 */
using System.Collections.Generic;
using VelbeVik.Services.Contact;

namespace VelbeVik.Services.Language
{
    public interface ICountryInfoService
    {
        IEnumerable<ContactData> GetContactInfo(ContactInfoCategory category, string countryCode);

        ContactInfo GetLegacyContactInfo(string countryCode, bool internalInfo = false);

        SupportInfo GetSupportInfo(string countryCode);

        void InvalidateData();

        bool HasLegacyFormat { get; }
    }
}

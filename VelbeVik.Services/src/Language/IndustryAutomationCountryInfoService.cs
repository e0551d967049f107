using System.Collections.Generic;
using VelbeVik.Services.Contact;

namespace VelbeVik.Services.Language
{
    /// <summary>
    /// Contact information service for the Industry Automation specific data
    /// </summary>
    public class IndustryAutomationCountryInfoService : ICountryInfoService
    {
        #region private constants

        /// <summary>
        /// Empty constants stand for "no value"; every caller gets the same fixed contact data.
        /// </summary>
        private const string EmailAddress = "automation.service@vendor.example";
        private const string PhoneNumber = "";
        private const string SkypeContact = "Jordan Miller";
        private const string ContactUrl = "";
        private const string MyISAddress = "";

        // Required for support button
        private const string SupportEmailAddress = "GlobalServiceDesk@vendor.example";
        private const string SupportEmailSubject = "Field Companion - Support Request";
        private const string SupportEmailBody = "Dear Global Service Desk, I've encountered an issue while using Field Companion [please specifiy if iOS, Android or Windows version and describe in details the issue.]";

        #endregion

        /// <summary>
        /// Gets contact information based on the supplied information type
        /// </summary>
        /// <param name="category">The category of information to return.</param>
        /// <param name="countryCode">The selected country code</param>
        /// <returns>IEnumerable of ContactData</returns>
        public IEnumerable<ContactData> GetContactInfo(ContactInfoCategory category, string countryCode)
        {
            // The same single entry is returned for every category and country; both arguments are
            // ignored.
            return new[]
                   {
                       new ContactData
                       {
                           Lines = Lines,
                           EmailAddress = EmailAddress,
                           PhoneNumber = PhoneNumber,
                           SkypeContact = SkypeContact,
                           ContactUrl = ContactUrl,
                           MyISAddress = MyISAddress
                       }
                   };
        }

        /// <summary>
        /// Gets contact information based on the supplied information type
        /// </summary>
        /// <param name="countryCode">The selected country code</param>
        /// <param name="internalInfo">Boolean flag to use when to expect to get internal info.</param>
        /// <returns>legacy format ContactInfo</returns>
        public ContactInfo GetLegacyContactInfo(string countryCode, bool internalInfo = false)
        {
            // The legacy format carries only email, address lines and phone; the Skype, URL and My
            // IS fields are left unset.
            return new ContactInfo
            {
                EmailAddress = EmailAddress,
                Lines = Lines,
                PhoneNumber = PhoneNumber,
            };
        }

        /// <summary>
        /// Gets the support info.
        /// </summary>
        /// <param name="countryCode">country code</param>
        /// <returns></returns>
        public SupportInfo GetSupportInfo(string countryCode)
        {
            // The support request is the same for every country code.
            return new SupportInfo
            {
                To = SupportEmailAddress,
                Subject = SupportEmailSubject,
                Body = SupportEmailBody
            };
        }

        /// <summary>
        /// Invalidates cache data. Used to invalidate cached "static" data which is only
        /// refreshed on app start.
        /// </summary>
        public void InvalidateData()
        {
        }

        /// <summary>
        /// Gets a flag indicating if the service returns legacy format contact information.
        /// </summary>
        public bool HasLegacyFormat { get { return true; } }

        #region read-only accessors

        /// <summary>
        /// An instance field with no fixed order against the constants above; the same lines are
        /// shared by both contact formats.
        /// </summary>
        private readonly string[] Lines = new[]
                                         {
                                             "Jordan Miller",
                                             "Vendor Inc.",
                                             "100 Example Street Springfield",
                                             "XX 00000 USA"
                                         };

        #endregion
    }
}

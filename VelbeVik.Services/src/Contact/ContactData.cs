/*
 * Plain data holders for contact details: ContactData carries address lines and several contact
 * channels, while ContactInfo keeps only the lines, a phone number and an email address.
 */
namespace VelbeVik.Services.Contact
{
    using System.Collections.Generic;
    using Services.ContentItem;

    public class ContactData
    {
        public IEnumerable<string> Lines { get; set; }
        public string EmailAddress { get; set; }
        public string PhoneNumber { get; set; }
        public string ContactUrl { get; set; }
        public string MyISAddress { get; set; }
        public string SkypeContact { get; set; }
    }

    public class ContactInfo
    {
        public IEnumerable<string> Lines { get; set; }

        public string PhoneNumber { get; set; }

        public string EmailAddress { get; set; }
    }
}

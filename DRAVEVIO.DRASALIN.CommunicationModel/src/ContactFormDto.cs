/*
 * Carries a contact form submission: the user name and email, a summary and details, a flag for
 * permission to contact, and the country, language, platform, application version and content
 * version.
 */
using System;

namespace DRAVEVIO.DRASALIN.CommunicationModel
{
    public class ContactFormDto
    {
        public string ApplicationName { get; set; }
        public string AffectedUserName { get; set; }
        public DateTime Date { get; set; }
        public string Summary { get; set; }
        public string Details { get; set; }
		public string Email { get; set; }
		public bool AllowedForContact { get; set; }
        public string Country { get; set; }
        public string Language { get; set; }
        public string Platform { get; set; }
        public string ApplicationVersion { get; set; }
        public string ContentVersion { get; set; }
    }
}

/*
 * Holds one contact-form submission: the user it concerns, the date, summary and details, a reply
 * email with a contact-consent flag, and the sender's locale, platform, app version and content
 * version.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Model
{
	[ExcludeFromCodeCoverage]
	public class ContactForm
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

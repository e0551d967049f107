/*
 * Holds a user's profile: job, location, company and phone details, app-rating answers, training
 * registrations, a product filter flag and lists of selected industry, relationship and product
 * group keys.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Model.User
{
	[ExcludeFromCodeCoverage]
	public class UserProfile
	{
		/// <summary>
		/// NOT used when updating profile
		/// </summary>
		public string EmailAddress { get; set; }
		public string JobTitle { get; set; }
		public string Country { get; set; }
		public string City { get; set; }
		public string Company { get; set; }
		public string CompanyAddress { get; set; }
		public string PhoneNumber { get; set; }
		/// <summary>
		/// Nullable flags give three states: true, false and unset.
		/// </summary>
		public bool? RatedTheApp { get; set; }
		public bool? RejectedAppRating { get; set; }
		public string RegisteredTrainings { get; set; }
		public bool? FilterProducts { get; set; }

		public List<string> SelectedIndustryKeys { get; set; }

		public List<string> SelectedRelationshipKeys { get; set; }

		public List<string> SelectedProductGroupKeys { get; set; }
	}
}

/*
 * Duplicates the fields of Partner rather than deriving from it and adds a sequence of product
 * CIDs, so a field added to Partner does not appear here unless added separately.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Model.Partners
{
	[ExcludeFromCodeCoverage]
	public class PartnerWithProductCids
	{
		public string Id { get; set; }

		public string Name { get; set; }

		// Base64 encoded image
		public string Logo { get; set; }

		public string Description { get; set; }

		public string CountryCode { get; set; }

		public string State { get; set; }

		public string ZipCode { get; set; }

		public string City { get; set; }

		public string Street { get; set; }

		public string Phone { get; set; }

		public string Email { get; set; }

		public string Www { get; set; }

		public GeoCoordinates Location { get; set; }

		/// <summary>
		/// Has no default here, so it stays null unless set.
		/// </summary>
		public IEnumerable<string> ProductCids { get; set; }
	}
}

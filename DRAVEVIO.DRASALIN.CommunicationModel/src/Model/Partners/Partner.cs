/*
 * Describes one partner: id, name, a logo held as a Base64 string, description, postal address
 * fields, phone, email, web address and map location.
 */
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Model.Partners
{
	[ExcludeFromCodeCoverage]
	public class Partner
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

		/// <summary>
		/// Null unless set, since GeoCoordinates is a class.
		/// </summary>
		public GeoCoordinates Location { get; set; }
	}
}

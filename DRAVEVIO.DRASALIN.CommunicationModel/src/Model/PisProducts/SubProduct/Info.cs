/*
 * Summarizes one search hit, used by both PisSearchResult and SearchResult, by id, description,
 * family name and EAN.
 */
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Model.PisProducts.SubProduct
{
	[ExcludeFromCodeCoverage]
	public class Info
	{
		public string Id { get; set; }

		public string Description { get; set; }

		public string ProductFamilyName { get; set; }

		public string EAN { get; set; }
	}
}

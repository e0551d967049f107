/*
 * Holds a linked item's id, display name and image URL.
 */
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Model.PisProducts.SubProduct
{
	[ExcludeFromCodeCoverage]
	public class LinkInfo
	{
		public string Id { get; set; }

		public string DisplayName { get; set; }

		public string ImageUrl { get; set; }
	}
}

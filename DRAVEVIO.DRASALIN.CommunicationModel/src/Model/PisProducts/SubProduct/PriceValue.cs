/*
 * Holds an optional decimal price together with its currency string.
 */
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Model.PisProducts.SubProduct
{
	[ExcludeFromCodeCoverage]
	public class PriceValue
	{
		public decimal? Price { get; set; }

		public string Currency { get; set; }
	}
}

/*
 * Summarizes offers for a sub-product: store count, lowest price and ISO currency code.
 */
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Model
{
	[ExcludeFromCodeCoverage]
	public class SubProductOffers
	{
		public int StoreCount { get; set; }
		public double LowestPrice { get; set; }
		public string CurrencyIsoCode { get; set; }
	}
}

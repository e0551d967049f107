/*
 * Summarizes offers as a store count, a lowest price and an ISO currency code.
 */
namespace DRAVEVIO.DRASALIN.CommunicationModel
{
    public class SubProductOffersDto
    {
        public int StoreCount { get; set; }
        public double LowestPrice { get; set; }
        public string CurrencyIsoCode { get; set; }
    }
}

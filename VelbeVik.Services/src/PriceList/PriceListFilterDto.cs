/*
 * Optional equality filters; a null or empty value leaves that column unfiltered.
 */
namespace VelbeVik.Services.PriceList
{
    public class PriceListFilterDto
    {
        public string ProductGroup { get; set; }

        public string ProductRange { get; set; }

        public string DiscountCode { get; set; }
    }
}

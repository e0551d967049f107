/*
 * Partner search by location or by city. Location is 0 and therefore the default.
 */
namespace VelbeVik.SubViews.Products.Partners
{
    public enum PartnerSearchMode
    {
        Location,
        City
    }
}

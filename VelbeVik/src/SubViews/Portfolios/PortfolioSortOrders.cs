/*
 * Five sort orders. NameDesc is 0 and the default; Natural is 4.
 */
namespace VelbeVik.SubViews.Portfolios
{
    public enum PortfolioSortOrders
    {
        NameDesc,
        NameAsc,
        DateDesc,
        DateAsc,
        Natural
    }
}

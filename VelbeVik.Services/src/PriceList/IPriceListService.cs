/*
 * Price list queries: an awaitable GetAll returning every PriceItem, and a synchronous lookup by
 * product id. The keyword-and-filter queries return either PriceItems or plain strings for ranges,
 * codes and groups.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VelbeVik.Services.PriceList
{
    public interface IPriceListService
    {
        Task<IEnumerable<PriceItem>> GetAll();

        PriceItem GetPrice(string productId);

        IEnumerable<PriceItem> GetAll(string keyword, PriceListFilterDto filterDto);

        IEnumerable<string> GetRanges(string keyword, PriceListFilterDto filterDto);

        IEnumerable<string> GetCodes(string keyword, PriceListFilterDto filterDto);

        IEnumerable<string> GetGroups(string keyword, PriceListFilterDto filterDto);
    }
}

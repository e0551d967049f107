/*
 * Store price access: both calls are awaitable and cancellable, one returning a bool availability
 * check and the other the SubProductOffers for a sub-product id.
 */
using DRAVEVIO.DRASALIN.CommunicationModel.Model;
using System.Threading;
using System.Threading.Tasks;

namespace VelbeVik.Services.ProductPrice
{
    public interface IStoreProductPriceService
    {
        Task<bool> CheckIfMiraklStoreIsAvailable(CancellationToken ct);

        Task<SubProductOffers> GetStoreOffersByProductId(string subProductId, CancellationToken ct);
    }
}

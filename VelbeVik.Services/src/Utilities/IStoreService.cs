/*
 * One awaitable call that opens the store review.
 */
using System.Threading.Tasks;

namespace VelbeVik.Services.Utilities
{
    public interface IStoreService
    {
        Task GoToStoreReview();
    }
}

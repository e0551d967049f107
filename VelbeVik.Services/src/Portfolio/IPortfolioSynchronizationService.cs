/*
 * Starts synchronization through a synchronous call, or runs a portfolio synchronization that
 * callers can await.
 */
using System.Threading.Tasks;

namespace VelbeVik.Services.Portfolio
{
    public interface IPortfolioSynchronizationService
    {
        void StartSynchronization();

        Task SynchronizePortfoliosAsync();
    }
}

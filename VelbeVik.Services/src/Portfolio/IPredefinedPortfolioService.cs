/*
 * Stores predefined portfolios with one awaitable bulk insert of a list, and offers a synchronous
 * favorites check over the same list type.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using VelbeVik.Services.Portfolio;

namespace VelbeVik.Services.Portfolio
{
    public interface IPredefinedPortfolioService
    {
        Task InsertPredefinedPortfoliosToDb(IList<PredefinedPortfolio> items);

        void EnsureFavoritesArePresent(IList<PredefinedPortfolio> items);
    }
}

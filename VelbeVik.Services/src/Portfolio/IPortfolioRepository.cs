/*
 * Repository of Portfolio records that deletes either all predefined or all non-predefined
 * portfolios in one call.
 */
using VelbeVik.Services.Base.Repository;

namespace VelbeVik.Services.Portfolio
{
    public interface IPortfolioRepository : IRepository<Portfolio>
    {
        void DeleteAllPredefined();

        void DeleteAllNonPredefined();

    }
}

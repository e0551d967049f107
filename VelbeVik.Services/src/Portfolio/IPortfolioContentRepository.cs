/*
 * Repository of PortfolioContent records with sort-order helpers: the next maximum and the minimum
 * order in a portfolio, and moving one item up or down.
 */
using VelbeVik.Services.Base.Repository;
using System;

namespace VelbeVik.Services.Portfolio
{
    public interface IPortfolioContentRepository : IRepository<PortfolioContent>
    {
        int GetNextMaxSortOrderInPortfolio(Guid portfolioId);

        /// <summary>
        /// Takes the portfolio id as an int, while the other members take a Guid.
        /// </summary>
        int GetMinSortOrderInPortfolio(int portfolioId);

        void MovePortfolioContentUp(int portfolioContentId, Guid portfolioId);

        void MovePortfolioContentDown(int portfolioContentId, Guid portfolioId);
    }
}

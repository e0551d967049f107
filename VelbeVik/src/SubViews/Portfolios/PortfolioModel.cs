/*
 * Plain holder that pairs a portfolio container with the list of content items that belong to it.
 */
using System.Collections.Generic;
using VelbeVik.Services.Portfolio;
using DRAVEVIO.DRASALIN.CommunicationModel.Model.Portfolio;

namespace VelbeVik.SubViews.Portfolios
{
    public class PortfolioModel 
    {
        public IList<PortfolioContentBO> PortfolioContent { get; set; }

        public PortfolioContainer PortfolioContainer { get; set; }
    }
}

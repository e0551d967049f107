/*
 * Turns CommunicationModel PortfolioContent objects into PortfolioContentBO objects, with a flag
 * saying whether the parent is predefined.
 */
using System.Collections.Generic;
using DRAVEVIO.DRASALIN.CommunicationModel.Model.Portfolio;

namespace VelbeVik.Services.Portfolio
{
    public interface IPortfolioConverter
    {
        IList<PortfolioContentBO> ConvertPortfolioDTOsToBOs(IList<DRAVEVIO.DRASALIN.CommunicationModel.Model.Portfolio.PortfolioContent> portfolioContents, bool isParentPredefined);
    }
}

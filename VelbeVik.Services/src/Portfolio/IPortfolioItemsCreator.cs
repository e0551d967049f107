/*
 * Builds portfolio data from predefined templates: a PortfolioMeta from a PredefinedPortfolio, and
 * content from predefined content items.
 */
using DRAVEVIO.DRASALIN.CommunicationModel.Model.Portfolio;
using System;
using System.Collections.Generic;

namespace VelbeVik.Services.Portfolio
{
    public interface IPortfolioItemsCreator
    {
        PortfolioMeta CreateFromPredefined(PredefinedPortfolio predefinedPortfolio);

        /// <summary>
        /// The return type names the CommunicationModel PortfolioContent in full, to tell it apart
        /// from the PortfolioContent used by IPortfolioContentRepository in this namespace; the
        /// content is built for the given portfolio Guid and predefined flag.
        /// </summary>
        List<DRAVEVIO.DRASALIN.CommunicationModel.Model.Portfolio.PortfolioContent> CreateContentFromPredefinedContent(IList<PredefinedPortfolioContent> predefinedPortfolioContent, 
            Guid portfolioId,
            bool isPortfolioPredefined);
    }
}

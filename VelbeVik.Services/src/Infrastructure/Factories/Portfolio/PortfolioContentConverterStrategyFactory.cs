/*
 * Chooses a portfolio-content converter by linked item type. It picks from a fixed set of five
 * strategies that are built once for each factory. Each strategy reports the LinkedItemType it
 * handles, and GetStrategy returns the first one whose type matches.
 */
using System.Collections.Generic;
using DRAVEVIO.DRASALIN.CommunicationModel;
using System.Linq;
using VelbeVik.Services.Infrastructure.Strategies.Portfolio;

namespace VelbeVik.Services.Infrastructure.Factories.Portfolio
{
    public class PortfolioContentConverterStrategyFactory : IPortfolioContentConverterStrategyFactory
    {
        private readonly IEnumerable<IPortfolioContentConverterStrategy> _strategies;

        public PortfolioContentConverterStrategyFactory()
        {
            // Building this list also runs each strategy's constructor, so strategies that resolve
            // services do so now.
            _strategies = new List<IPortfolioContentConverterStrategy>
                          {
                              new PortfolioContentItemTypeConverterStrategy(),
                              new PortfolioFolderTypeConverterStrategy(),
                              new PortfolioSubProductTypeConverterStrategy(),
                              new PortfolioLocalDocumentTypeConverterStrategy(),
                              new PortfolioUrlTypeConverterStrategy(),
                          };
        }

        public IPortfolioContentConverterStrategy GetStrategy(
            LinkedItemType linkedItemType)
        {
            // Returns null when no strategy handles the type, so callers must check; if two
            // strategies shared a type, list order would decide.
            return _strategies
                .FirstOrDefault(s => s.ItemType == linkedItemType);
        }
    }
}

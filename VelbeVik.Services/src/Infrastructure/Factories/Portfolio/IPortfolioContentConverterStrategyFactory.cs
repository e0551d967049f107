/*
 * Contract for picking the converter strategy that handles one linked item type of portfolio
 * content.
 */
using DRAVEVIO.DRASALIN.CommunicationModel;
using VelbeVik.Services.Infrastructure.Strategies.Portfolio;

namespace VelbeVik.Services.Infrastructure.Factories.Portfolio
{
    public interface IPortfolioContentConverterStrategyFactory
    {
        IPortfolioContentConverterStrategy GetStrategy(LinkedItemType key);
    }
}

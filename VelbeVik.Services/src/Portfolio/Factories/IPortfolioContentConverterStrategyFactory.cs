/*
 * Maps a LinkedItemType key to an IPortfolioContentConverterStrategy, and each strategy reports
 * its own LinkedItemType through ItemType.
 */
using DRAVEVIO.DRASALIN.CommunicationModel.Enum;
using VelbeVik.Services.Portfolio.Strategies;

namespace VelbeVik.Services.Portfolio.Factories
{
    public interface IPortfolioContentConverterStrategyFactory
    {
        IPortfolioContentConverterStrategy GetStrategy(LinkedItemType key);
    }
}

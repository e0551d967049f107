/*
 * Converts a communication-model PortfolioContent into a PortfolioContentBO and passes along
 * whether the parent is predefined. Each implementation reports through ItemType a LinkedItemType,
 * the same enum that the strategy factory's GetStrategy takes as its key.
 */
using DRAVEVIO.DRASALIN.CommunicationModel.Enum;
using CommunicationModel = DRAVEVIO.DRASALIN.CommunicationModel.Model.Portfolio;

namespace VelbeVik.Services.Portfolio.Strategies
{
    public interface IPortfolioContentConverterStrategy
    {
        LinkedItemType ItemType { get; }

        PortfolioContentBO ConvertToBo(CommunicationModel.PortfolioContent portfolioContentDto, bool isParentPredefined);
    }
}

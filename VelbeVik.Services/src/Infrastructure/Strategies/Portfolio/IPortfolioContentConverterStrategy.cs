/*
 * Contract for converting a portfolio content DTO of one linked item type into a business object.
 */
using DRAVEVIO.DRASALIN.CommunicationModel;
using VelbeVik.Services.Portfolio;

namespace VelbeVik.Services.Infrastructure.Strategies.Portfolio
{
    public interface IPortfolioContentConverterStrategy
    {
        LinkedItemType ItemType { get; }

        PortfolioContentBO ConvertToBo(PortfolioContentDto portfolioContentDto, bool isParentPredefined);
    }
}

/*
 * Handles Link-type content. It reuses the subproduct conversion, with its title fallback and
 * Guid.Empty parent default, and then copies Url and UrlName onto the result.
 */
using DRAVEVIO.DRASALIN.CommunicationModel.Enum;

namespace VelbeVik.Services.Portfolio.Strategies
{
    public class PortfolioUrlTypeConverterStrategy : PortfolioSubProductTypeConverterStrategy
    {
        public override LinkedItemType ItemType => LinkedItemType.Link;

        public override PortfolioContentBO ConvertToBo(DRAVEVIO.DRASALIN.CommunicationModel.Model.Portfolio.PortfolioContent portfolioContentDto, bool isParentPredefined)
        {
            var portfolioContentBo = base.ConvertToBo(portfolioContentDto, isParentPredefined);
            portfolioContentBo.Url = portfolioContentDto.Url;
            portfolioContentBo.Name = portfolioContentDto.UrlName;
            return portfolioContentBo;
        }
    }
}

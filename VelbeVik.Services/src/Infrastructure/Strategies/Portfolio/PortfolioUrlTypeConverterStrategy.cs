/*
 * Handles TopicCollection entries by reusing the sub-product conversion, then setting Url and
 * overwriting the name with UrlName. The base class's fallback name is therefore always replaced,
 * even by null.
 */
using DRAVEVIO.DRASALIN.CommunicationModel;
using VelbeVik.Services.Portfolio;

namespace VelbeVik.Services.Infrastructure.Strategies.Portfolio
{
    public class PortfolioUrlTypeConverterStrategy : PortfolioSubProductTypeConverterStrategy
    {
        public override LinkedItemType ItemType
        {
            get { return LinkedItemType.TopicCollection; }
        }

        public override PortfolioContentBO ConvertToBo(PortfolioContentDto portfolioContentDto, bool isParentPredefined)
        {
            var item = base.ConvertToBo(portfolioContentDto, isParentPredefined);
            item.Url = portfolioContentDto.Url;
            item.Name = portfolioContentDto.UrlName;
            return item;
        }
    }
}

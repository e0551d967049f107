/*
 * Converts sub-product entries using only DTO fields, and serves as the base for the URL strategy,
 * which overrides both members. The name falls back to ContentKey when FolderName is null or
 * empty. ParentGid is parsed leniently: a missing or invalid value yields Guid.Empty instead of
 * throwing. PortfolioGid, by contrast, must be a valid GUID.
 */
using DRAVEVIO.DRASALIN.CommunicationModel;
using VelbeVik.Services.Portfolio;

namespace VelbeVik.Services.Infrastructure.Strategies.Portfolio
{
    public class PortfolioSubProductTypeConverterStrategy : IPortfolioContentConverterStrategy
    {
        /// <summary>
        /// Virtual so a subclass can reuse this conversion under a different item type.
        /// </summary>
        public virtual LinkedItemType ItemType
        {
            get { return LinkedItemType.SubProduct; }
        }

        public virtual PortfolioContentBO ConvertToBo(PortfolioContentDto portfolioContentDto, bool isParentPredefined)
        {
            System.Guid parentGuid;
            return new PortfolioContentBO
                (
                    portfolioContentDto.Id,
                    name: string.IsNullOrEmpty(portfolioContentDto.FolderName) ? portfolioContentDto.ContentKey : portfolioContentDto.FolderName,
                    contentKey: portfolioContentDto.ContentKey,
                    linkedItemType: portfolioContentDto.LinkedItemType,
                    isPredefined: false,
                    isParentPredefined: isParentPredefined,
                    portfolioKind: PortfolioKind.Undefined,
                    contentType: portfolioContentDto.ContentType,
                    isInternal: false
                )
                {
                    SortOrder = portfolioContentDto.SortOrder,
                    PortfolioGid = System.Guid.Parse(portfolioContentDto.PortfolioGid),
                    AccessLevel = portfolioContentDto.AccessLevel,
                    ParentGuid = System.Guid.TryParse(portfolioContentDto.ParentGid, out parentGuid) ? parentGuid : System.Guid.Empty
                };
        }
    }
}

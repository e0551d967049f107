/*
 * Converts portfolio folder entries using only DTO fields, with no database lookups. FolderName
 * becomes the name and the content type comes from the DTO. Folders are never marked predefined or
 * internal. PortfolioGid must parse as a GUID or the conversion throws.
 */
using DRAVEVIO.DRASALIN.CommunicationModel;
using VelbeVik.Services.Portfolio;

namespace VelbeVik.Services.Infrastructure.Strategies.Portfolio
{
    public class PortfolioFolderTypeConverterStrategy : IPortfolioContentConverterStrategy
    {
        public LinkedItemType ItemType
        {
            get { return LinkedItemType.Folder; }
        }

        public PortfolioContentBO ConvertToBo(PortfolioContentDto portfolioContentDto, bool isParentPredefined)
        {
            var item = new PortfolioContentBO
            (
                portfolioContentDto.Id,
                portfolioContentDto.FolderName,
                portfolioContentDto.ContentKey,
                portfolioContentDto.LinkedItemType,
                isPredefined: false,
                isParentPredefined: isParentPredefined,
                portfolioKind: PortfolioKind.Undefined,
                contentType: portfolioContentDto.ContentType,
                isInternal: false
            )
            {
                SortOrder = portfolioContentDto.SortOrder,
                PortfolioGid = System.Guid.Parse(portfolioContentDto.PortfolioGid),
                AccessLevel = portfolioContentDto.AccessLevel
            };

            // A blank ParentGid leaves ParentGuid unset; a non-blank value must be a valid GUID or
            // Guid.Parse throws.
            if (!string.IsNullOrWhiteSpace(portfolioContentDto.ParentGid))
            {
                item.ParentGuid = System.Guid.Parse(portfolioContentDto.ParentGid);
            }

            return item;
        }
    }
}

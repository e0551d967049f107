/*
 * Converts a Folder-type portfolio content DTO into a PortfolioContentBO without any lookups. The
 * title is taken from FolderName, and the content type is passed through. The result is never
 * marked as a document or as internal, and it has no document part id.
 */
using DRAVEVIO.DRASALIN.CommunicationModel.Enum;
using System;

namespace VelbeVik.Services.Portfolio.Strategies
{
    public class PortfolioFolderTypeConverterStrategy : IPortfolioContentConverterStrategy
    {
        public LinkedItemType ItemType => LinkedItemType.Folder;

        public PortfolioContentBO ConvertToBo(DRAVEVIO.DRASALIN.CommunicationModel.Model.Portfolio.PortfolioContent portfolioContentDto, bool isParentPredefined)
        {
            var portfolioContentBo = new PortfolioContentBO(
                portfolioContentDto.Id,
                portfolioContentDto.FolderName,
                portfolioContentDto.ContentKey,
                portfolioContentDto.LinkedItemType,
                false,
                isParentPredefined,
                PortfolioKind.Content,
                portfolioContentDto.ContentType,
                false,
                null)
            {
                SortOrder = portfolioContentDto.SortOrder,
                PortfolioGid = Guid.Parse(portfolioContentDto.PortfolioGid),
                AccessLevel = portfolioContentDto.AccessLevel
            };
            // A blank ParentGid leaves ParentGuid unset, while a malformed one makes Guid.Parse
            // throw.
            if (!string.IsNullOrWhiteSpace(portfolioContentDto.ParentGid))
            {
                portfolioContentBo.ParentGuid = Guid.Parse(portfolioContentDto.ParentGid);
            }

            return portfolioContentBo;
        }
    }
}

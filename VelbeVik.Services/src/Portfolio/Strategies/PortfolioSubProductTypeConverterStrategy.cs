/*
 * Converts a PredefinedSubproduct-type portfolio content DTO into a PortfolioContentBO without any
 * lookups. The result is never a document and never internal. ItemType and ConvertToBo are virtual
 * so that PortfolioUrlTypeConverterStrategy can reuse this conversion.
 */
using DRAVEVIO.DRASALIN.CommunicationModel.Enum;
using System;

namespace VelbeVik.Services.Portfolio.Strategies
{
    public class PortfolioSubProductTypeConverterStrategy : IPortfolioContentConverterStrategy
    {
        public virtual LinkedItemType ItemType => LinkedItemType.PredefinedSubproduct;

        public virtual PortfolioContentBO ConvertToBo(DRAVEVIO.DRASALIN.CommunicationModel.Model.Portfolio.PortfolioContent portfolioContentDto, bool isParentPredefined)
        {
            // The title falls back to ContentKey when FolderName is null or empty. A missing or
            // malformed ParentGid becomes Guid.Empty rather than being left unset.
            var portfolio = new PortfolioContentBO(
                portfolioContentDto.Id,
                string.IsNullOrEmpty(portfolioContentDto.FolderName) ? portfolioContentDto.ContentKey : portfolioContentDto.FolderName,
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
                AccessLevel = portfolioContentDto.AccessLevel,
                ParentGuid = Guid.TryParse(portfolioContentDto.ParentGid, out var parentGuid) ? parentGuid : Guid.Empty
            };

            return portfolio;
        }
    }
}

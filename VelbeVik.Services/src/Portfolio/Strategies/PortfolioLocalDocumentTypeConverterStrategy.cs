/*
 * Converts a LocalDocument-type portfolio content DTO into a PortfolioContentBO. The result is
 * always a non-internal document. ContentKey is read as the local document's Guid and resolved
 * first through a repository, to get the name and availability. It is then resolved through
 * ILocalDocumentService, to get size and change year for the subtext. A missing document yields a
 * localized "DocumentUnavailable" title and IsUnavailable set to true, not null.
 */
using DRAVEVIO.DRASALIN.CommunicationModel.Enum;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.Document;
using VelbeVik.Services.Language;
using VelbeVik.Services.Utilities;
using System;

namespace VelbeVik.Services.Portfolio.Strategies
{
    public class PortfolioLocalDocumentTypeConverterStrategy : IPortfolioContentConverterStrategy
    {
        private readonly IUnitOfWorkFactory _unitOfWorkFactory;

        public LinkedItemType ItemType => LinkedItemType.LocalDocument;

        public PortfolioLocalDocumentTypeConverterStrategy()
        {
            _unitOfWorkFactory = Resolver.Resolve<IUnitOfWorkFactory>();
        }

        public PortfolioContentBO ConvertToBo(DRAVEVIO.DRASALIN.CommunicationModel.Model.Portfolio.PortfolioContent portfolioContentDto, bool isParentPredefined)
        {
            LocalDocumentBO localDocumentModel;

            using (var unitOfWork = _unitOfWorkFactory.Create())
            {
                var localDocumentRepo = new LocalDocumentIsolatedRepository(unitOfWork);

                // The unit of work covers only this lookup. A ContentKey that is not null but is
                // not a valid Guid makes Guid.Parse throw.
                localDocumentModel = portfolioContentDto.ContentKey != null ? localDocumentRepo.GetByGuid(Guid.Parse(portfolioContentDto.ContentKey)) : null;
            }

            // Only the title and IsUnavailable depend on this lookup.
            var title = localDocumentModel != null ? localDocumentModel.Name : "DocumentUnavailable".Localize();

            var portfolioContentBo = new PortfolioContentBO(
                portfolioContentDto.Id,
                title,
                portfolioContentDto.ContentKey,
                portfolioContentDto.LinkedItemType,
                true,
                isParentPredefined,
                PortfolioKind.Content,
                ContentType.Document,
                false,
                portfolioContentDto.DravevioDocumentPartId)
            {
                SortOrder = portfolioContentDto.SortOrder,
                PortfolioGid = Guid.Parse(portfolioContentDto.PortfolioGid),
                AccessLevel = portfolioContentDto.AccessLevel
            };

            portfolioContentBo.IsUnavailable = localDocumentModel == null;

            // A separate lookup feeds the subtext. ChangedDate is passed to the DateTime(long)
            // constructor as ticks, and only the year is used.
            var localDocumentService = portfolioContentDto.ContentKey != null ? Resolver.Resolve<ILocalDocumentService>().GetDocumentByGuid(Guid.Parse(portfolioContentDto.ContentKey)) : null;
            if (localDocumentService != null)
            {
                portfolioContentBo.Subtext = $"{SizeUtils.ConvertSize(localDocumentService.Size)}  |  {new DateTime(localDocumentService.ChangedDate).Year}";
            }

            if (string.IsNullOrWhiteSpace(portfolioContentDto.ParentGid))
            {
                return portfolioContentBo;
            }

            // Unlike the other converters, a malformed ParentGid is ignored here instead of
            // throwing.
            if (Guid.TryParse(portfolioContentDto.ParentGid, out Guid parentGuid))
            {
                portfolioContentBo.ParentGuid = parentGuid;
            }

            return portfolioContentBo;
        }
    }
}

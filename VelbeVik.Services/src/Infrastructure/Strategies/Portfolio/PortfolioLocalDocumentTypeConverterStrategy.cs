/*
 * Converts portfolio entries that link to a local PDF document, treating ContentKey as the
 * document's GUID. The title comes from the isolated local-document repository inside a short unit
 * of work. The size and date for the subtext come separately from the local document service. A
 * missing document still produces an entry, titled with a localized unavailable text, and every
 * result is marked predefined.
 */
using System;
using DRAVEVIO.DRASALIN.CommunicationModel;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.Document;
using VelbeVik.Services.Language;
using VelbeVik.Services.Portfolio;
using VelbeVik.Services.Utilities;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;

namespace VelbeVik.Services.Infrastructure.Strategies.Portfolio
{
    public class PortfolioLocalDocumentTypeConverterStrategy : IPortfolioContentConverterStrategy
    {
        private readonly IUnitOfWorkFactory _unitOfWorkFactory;

        public LinkedItemType ItemType
        {
            get { return LinkedItemType.PdfDocument; }
        }

        public PortfolioLocalDocumentTypeConverterStrategy()
        {
            _unitOfWorkFactory = Resolver.Resolve<IUnitOfWorkFactory>();
        }

        public PortfolioContentBO ConvertToBo(PortfolioContentDto portfolioContentDto, bool isParentPredefined)
        {
            LocalDocumentBO document;
            using (var uow = _unitOfWorkFactory.Create())
            {
                var repo = new LocalDocumentIsolatedRepository(uow);
                // A null key skips the lookup; a non-null key that is not a GUID makes Guid.Parse
                // throw.
                document = portfolioContentDto.ContentKey != null
                    ? repo.GetByGuid(Guid.Parse(portfolioContentDto.ContentKey))
                    : null;
            }
            
            // Falls back to the localized DocumentUnavailable text when no document was found.
            var documentTitle = document != null ? document.Name : "DocumentUnavailable".Localize();
            var item = new PortfolioContentBO(
                id: portfolioContentDto.Id,
                name: documentTitle,
                contentKey: portfolioContentDto.ContentKey,
                linkedItemType: portfolioContentDto.LinkedItemType,
                isPredefined: true,
                isParentPredefined: isParentPredefined,
                portfolioKind: PortfolioKind.Undefined,
                contentType: ContentType.LocalDocument,
                isInternal: false,
                dravevioDocumentPartId: portfolioContentDto.DravevioDocumentPartId)
            {
                SortOrder = portfolioContentDto.SortOrder,
                PortfolioGid = System.Guid.Parse(portfolioContentDto.PortfolioGid),
                AccessLevel = portfolioContentDto.AccessLevel
            };

            // The service is resolved at call time, after the unit of work above has been
            // disposed, and it is queried with the same GUID.
            var localDocument = portfolioContentDto.ContentKey != null
                ? Resolver.Resolve<ILocalDocumentService>().GetDocumentByGuid(Guid.Parse(portfolioContentDto.ContentKey))
                : null;

            if (localDocument != null)
            {
                // ChangedDate is read as ticks to get the year; the subtext is the size text, two
                // spaces, a bar, two spaces, then the year.
                item.Subtext = string.Format(
                        "{0}  |  {1}",
                        SizeUtils.ConvertSize(localDocument.Size),
                        new DateTime(localDocument.ChangedDate).Year);
            }

            // Unlike the content-item and folder strategies, an invalid ParentGid is ignored here
            // instead of throwing.
            if (string.IsNullOrWhiteSpace(portfolioContentDto.ParentGid))
            {
                return item;
            }

            Guid parentGuid;
            if (Guid.TryParse(portfolioContentDto.ParentGid, out parentGuid))
            {
                item.ParentGuid = parentGuid;
            }

            return item;
        }
    }
}

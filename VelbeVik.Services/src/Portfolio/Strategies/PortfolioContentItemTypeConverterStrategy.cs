/*
 * Converts a ContentItem-type portfolio content DTO into a PortfolioContentBO. Within one unit of
 * work, it looks up the key in both the content-item and document repositories. A content item
 * found there decides the title, subtext and content type. When no content item is found, the
 * document is used and a subtext of language, size and year is built. The method returns null when
 * the key is null, when neither lookup finds a match, or when an internal document is requested
 * without an internal user logged in. An unknown portfolio key throws instead.
 */
using DRAVEVIO.DRASALIN.CommunicationModel.Enum;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using VelbeVik.Services.Authentication;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.ContentItem;
using VelbeVik.Services.Document;
using VelbeVik.Services.Language;
using VelbeVik.Services.Utilities;
using System;
using System.Linq;

namespace VelbeVik.Services.Portfolio.Strategies
{
    public class PortfolioContentItemTypeConverterStrategy : IPortfolioContentConverterStrategy
    {
        private readonly IUnitOfWorkFactory _unitOfWorkFactory;
        private readonly IAuthenticationManager _authenticationManager;

        public LinkedItemType ItemType => LinkedItemType.ContentItem;

        public PortfolioContentItemTypeConverterStrategy()
        {
            _unitOfWorkFactory = Resolver.Resolve<IUnitOfWorkFactory>();
            _authenticationManager = Resolver.Resolve<IAuthenticationManager>();
        }

        public PortfolioContentBO ConvertToBo(DRAVEVIO.DRASALIN.CommunicationModel.Model.Portfolio.PortfolioContent portfolioContentDto, bool isParentPredefined)
        {
            using (var unitOfWork = _unitOfWorkFactory.Create())
            {
                var contentItemRepo = new ContentItemRepository(unitOfWork);
                var documentRepo = new DocumentItemRepository(unitOfWork);

                var isDocument = false;
                var isInternal = false;

                // Every early return is inside the using block, so the unit of work is disposed on
                // each path.
                if (portfolioContentDto.ContentKey == null)
                {
                    return null;
                }

                // Only the text before the first '^' is used for lookup. For example, "abc^2"
                // looks up "abc", while the full ContentKey is still stored on the result.
                var key = portfolioContentDto.ContentKey.Contains("^")
                    ? portfolioContentDto.ContentKey.Split('^')[0]
                    : portfolioContentDto.ContentKey;

                var partId = portfolioContentDto.DravevioDocumentPartId;

                var contentItem = contentItemRepo.GetBy(new[] { key }).FirstOrDefault();
                // Both lookups always run. A document is found by key together with the document
                // part id.
                var documentItem = documentRepo.Get(key, portfolioContentDto.DravevioDocumentPartId);

                // Reaching the else branch below therefore guarantees documentItem is not null.
                if (contentItem == null && documentItem == null)
                {
                    return null;
                }

                string title;
                var subText = string.Empty;
                ContentType contentType;

                if (contentItem != null)
                {
                    contentType = contentItem.Type;
                    isInternal = contentItem.IsInternal;

                    switch (contentItem.Type)
                    {
                        // Portfolio items map a fixed set of keys to localization keys. The title
                        // is the localized text of that key.
                        case ContentType.Portfolio:
                            switch (contentItem.Key)
                            {
                                case "myProducts":
                                    title = "MyProduct_Title";
                                    break;
                                case "myIndustry2":
                                    title = "MyIndustry_Title";
                                    break;
                                case "myBusiness":
                                    title = "MyBusiness_Title";
                                    break;
                                case "tools":
                                    title = "MyTools_Title";
                                    break;
                                default:
                                    // Any other portfolio key stops the conversion with an
                                    // exception rather than returning null.
                                    throw new NotSupportedException(contentItem.Key + " is not supported");
                            }

                            title = title.Localize();
                            break;
                        // Document and TecDoc items take the content item's title but need a
                        // matching document record, or the item is dropped.
                        case ContentType.Document:
                        case ContentType.TecDoc:
                            isDocument = true;
                            title = contentItem.Title;

                            if (documentItem == null)
                            {
                                return null;
                            }

                            // For internal documents, isInternal is set only for a logged-in
                            // internal user. Anyone else gets null, so the item is left out.
                            if (documentItem.IsInternal)
                            {
                                if (_authenticationManager.IsInternalUserLoggedIn)
                                {
                                    isInternal = true;
                                }
                                else
                                {
                                    return null;
                                }
                            }
                            break;

                        // Other content types use the parent's title as subtext, or the item's own
                        // headline when it has no parent.
                        default:
                            title = contentItem.Title;
                            var parent = contentItemRepo.GetParent(contentItem.Key);
                            subText = parent != null ? parent.Title : contentItem.Headline;
                            break;
                    }
                }
                else
                {
                    // This branch handles a document found without a content item, with the same
                    // internal-user rule as above.
                    if (documentItem.IsInternal)
                    {
                        if (_authenticationManager.IsInternalUserLoggedIn)
                        {
                            isInternal = true;
                        }
                        else
                        {
                            return null;
                        }
                    }

                    title = documentItem.Title;
                    // When Language is set, the subtext is built as "localized language name |
                    // size | year of last change". For example, Language "EN" looks up the key
                    // "Language_Name_en", and the localized text is lowercased.
                    subText = documentItem.Language != null ? $"{("Language_Name_" + documentItem.Language.ToLowerInvariant()).Localize().ToLower()}  |  {SizeUtils.ConvertSize(documentItem.Size)}  |  {documentItem.ChangedDate.Year}" : string.Empty;
                    contentType = ContentType.Document;
                    isDocument = true;
                }

                // Guid.Parse throws when PortfolioGid is null or malformed.
                var portfolioContentBo = new PortfolioContentBO(
                    portfolioContentDto.Id,
                    title,
                    portfolioContentDto.ContentKey,
                    portfolioContentDto.LinkedItemType,
                    isDocument,
                    isParentPredefined,
                    PortfolioKind.Content,
                    contentType,
                    isInternal,
                    partId)
                {
                    SortOrder = portfolioContentDto.SortOrder,
                    PortfolioGid = Guid.Parse(portfolioContentDto.PortfolioGid),
                    AccessLevel = portfolioContentDto.AccessLevel
                };

                // Document state is copied whenever a document was found, including for content
                // items that are not document-typed.
                if (documentItem != null)
                {
                    portfolioContentBo.IsUpdated = documentItem.IsUpdated;
                    portfolioContentBo.IsUnavailable = documentItem.IsUnavailable;
                    portfolioContentBo.DocumentCategory = documentItem.Category;
                    portfolioContentBo.FileExtension = documentItem.FileExtension;
                }

                if (!string.IsNullOrEmpty(subText))
                {
                    portfolioContentBo.Subtext = subText;
                }

                // A blank ParentGid leaves ParentGuid unset. A malformed one makes Guid.Parse
                // throw.
                if (!string.IsNullOrWhiteSpace(portfolioContentDto.ParentGid))
                {
                    portfolioContentBo.ParentGuid = Guid.Parse(portfolioContentDto.ParentGid);
                }

                return portfolioContentBo;
            }
        }
    }
}

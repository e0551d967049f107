/*
 * Builds a PortfolioContentBO for portfolio entries that link to a content item. It looks the key
 * up both as a content item and as a document item, inside one unit of work. A content item, when
 * found, decides the name, subtext and content type; otherwise the document item alone supplies
 * them. An entry yields null instead of an object when its item is missing, or when it is an
 * internal document and no internal user is logged in. Document-item details are copied onto the
 * result whenever a document item exists.
 */
using System;
using System.Linq;
using DRAVEVIO.DRASALIN.CommunicationModel;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.ContentItem;
using VelbeVik.Services.Document;
using VelbeVik.Services.Language;
using VelbeVik.Services.Portfolio;
using VelbeVik.Services.Utilities;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using VelbeVik.Services.Authentication;

namespace VelbeVik.Services.Infrastructure.Strategies.Portfolio
{
    public class PortfolioContentItemTypeConverterStrategy : IPortfolioContentConverterStrategy
    {
        private readonly IUnitOfWorkFactory _unitOfWorkFactory;
        private readonly IAuthenticationManager _authenticationManager;

        public LinkedItemType ItemType
        {
            get { return LinkedItemType.ContentItem; }
        }

        /// <summary>
        /// Services are resolved at construction, so the resolver must already know them when the
        /// factory builds this strategy.
        /// </summary>
        public PortfolioContentItemTypeConverterStrategy()
        {
            _unitOfWorkFactory = Resolver.Resolve<IUnitOfWorkFactory>();
            _authenticationManager = Resolver.Resolve<IAuthenticationManager>();
        }

        public PortfolioContentBO ConvertToBo(PortfolioContentDto portfolioContentDto, bool isParentPredefined)
        {
            using (var uow = _unitOfWorkFactory.Create())
            {
                var contentItemRepo = new ContentItemRepository(uow);
                var documentItemRepo = new DocumentItemRepository(uow);
                bool isPredefined = false;
                bool isInternal = false;
                // Only the part before the first ^ is used for lookups, e.g. abc^2 becomes abc;
                // the result still stores the full key.
                var contentKey = portfolioContentDto.ContentKey.Contains("^") ? portfolioContentDto.ContentKey.Split('^')[0] : portfolioContentDto.ContentKey;
                // GetBy takes a batch of keys; only the first content item returned is used.
                var contentItem = contentItemRepo.GetBy(new[] { contentKey }).FirstOrDefault();
                // The document lookup also uses the DTO's document part id, so the same key can
                // match different document items.
                var documentItem = documentItemRepo.Get(contentKey, portfolioContentDto.DravevioDocumentPartId);

                // The entry is dropped here only when both lookups fail; a document item without a
                // content item is handled in the else branch.
                if (contentItem == null)
                {
                    if (documentItem == null)
                        return null;
                }
                    
                string name;
                string subtext = string.Empty;
                ContentType type;
                if (contentItem != null)
                {
                    type = contentItem.Type;
                    switch (contentItem.Type)
                    {
                        case ContentType.CollectionRootNode:
                            // Collection root nodes get a fixed localized title for each known
                            // key; any other root key throws NotSupportedException instead of
                            // returning null.
                            switch (contentItem.Key)
                            {
                                case "myProducts":
                                    name = "MyProduct_Title".Localize();
                                    break;
                                case "myIndustry2":
                                    name = "MyIndustry_Title".Localize();
                                    break;
                                case "myBusiness":
                                    name = "MyBusiness_Title".Localize();
                                    break;
                                case "tools":
                                    name = "MyTools_Title".Localize();
                                    break;
                                default:
                                    throw new NotSupportedException(contentItem.Key + " is not supported");
                            }
                            break;
                        case ContentType.LocalDocument:
                        case ContentType.OnlineDocument:
                            // Content items backed by documents are predefined and need a matching
                            // document item; without one the entry is dropped.
                            isPredefined = true;
                            name = contentItem.Title;

                            if (documentItem == null)
                                return null;

                            // An internal document appears only for a logged-in internal user and
                            // is then flagged internal; for anyone else the entry is dropped.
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
                        default:
                            name = contentItem.Title;
                            // Subtext is the parent item's title, or the item's own headline when
                            // it has no parent.
                            var parentContentItem = contentItemRepo.GetParent(contentItem.Key);
                            subtext = parentContentItem != null ? parentContentItem.Title : contentItem.Headline;
                            break;
                    }
                }
                else
                {
                    // The same internal-document rule as above applies when only a document item
                    // was found.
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
                    name = documentItem.Title;
                    // Subtext joins the lowercased localized language name, the converted size and
                    // the year last changed, separated by two spaces, a bar and two spaces; with
                    // no language it stays empty.
                    subtext = documentItem.Language != null
                            ? string.Format(
                                "{0}  |  {1}  |  {2}",
                                ("Language_Name_" + documentItem.Language.ToLowerInvariant()).Localize().ToLower(),
                                SizeUtils.ConvertSize(documentItem.Size),
                                documentItem.ChangedDate.Year)
                            : string.Empty;
                    // A document item found without a content item is always treated as a
                    // predefined local document.
                    type = ContentType.LocalDocument;
                    isPredefined = true;
                }

                // Guid.Parse throws when PortfolioGid is not a valid GUID, so a bad DTO fails
                // instead of returning null.
                var item = new PortfolioContentBO
                (
                    portfolioContentDto.Id,
                    name,
                    portfolioContentDto.ContentKey,
                    portfolioContentDto.LinkedItemType,
                    isPredefined,
                    isParentPredefined: isParentPredefined,
                    portfolioKind: PortfolioKind.Undefined,
                    contentType: type,
                    isInternal: isInternal)
                {
                    SortOrder = portfolioContentDto.SortOrder,
                    PortfolioGid = System.Guid.Parse(portfolioContentDto.PortfolioGid),
                    AccessLevel = portfolioContentDto.AccessLevel
                };

                // This also runs for ordinary content items whose key happened to match a document
                // item.
                if (documentItem != null)
                {
                    item.IsUpdated = documentItem.IsUpdated;
                    item.IsUnavailable = documentItem.IsUnavailable;
                    item.DocumentCategory = documentItem.Category;
                    item.FileExtension = documentItem.FileExtension;
                    item.DravevioDocumentPartId = documentItem.DravevioDocumentPartId;
                }

                // An empty subtext leaves Subtext unassigned.
                if (!string.IsNullOrEmpty(subtext))
                {
                    item.Subtext = subtext;
                }

                // A blank ParentGid leaves ParentGuid unset; a non-blank invalid one makes
                // Guid.Parse throw.
                if (!string.IsNullOrWhiteSpace(portfolioContentDto.ParentGid))
                {
                    item.ParentGuid = System.Guid.Parse(portfolioContentDto.ParentGid);
                }

                return item;
            }
        }
    }
}

using PortfolioContentDTO = DRAVEVIO.DRASALIN.CommunicationModel.Model.Portfolio.PortfolioContent;
using System;
using System.Collections.Generic;
using System.Linq;
using DRAVEVIO.DRASALIN.CommunicationModel.Enum;
using DRAVEVIO.DRASALIN.CommunicationModel.Model.Portfolio;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.ContentItem;

namespace VelbeVik.Services.Portfolio
{
    public class PortfolioItemsCreator : IPortfolioItemsCreator
    {
        private readonly IUnitOfWorkFactory _unitOfWorkFactory;
        public const string FavoritesPortfolioName = "Favorites";

        public PortfolioItemsCreator()
        {
            _unitOfWorkFactory = Resolver.Resolve<IUnitOfWorkFactory>();
        }

        public PortfolioMeta CreateFromPredefined(PredefinedPortfolio predefinedPortfolio)
        {
            return new PortfolioMeta
            {
                Name = predefinedPortfolio.Name,
                Gid = string.IsNullOrWhiteSpace(predefinedPortfolio.Gid) ? Guid.NewGuid() : Guid.Parse(predefinedPortfolio.Gid),
                UserId = predefinedPortfolio.UserId,
                Headline = predefinedPortfolio.Headline,
                IsPredefined = predefinedPortfolio.Name != FavoritesPortfolioName && predefinedPortfolio.UserId == null,
                VersionNumber = predefinedPortfolio.VersionNumber,
                DirtyFlag = 0,
                AccessLevel = predefinedPortfolio.AccessLevel,
                CreateDate = predefinedPortfolio.CreateDate,
                ModifyDate = predefinedPortfolio.ModifyDate,
            };
        }

        public List<PortfolioContentDTO> CreateContentFromPredefinedContent(IList<PredefinedPortfolioContent> predefinedPortfolioContent, Guid portfolioId, bool isPortfolioPredefined)
        {
            List<PortfolioContentDTO> portfolioContent = new List<PortfolioContentDTO>();

            // A separate unit of work from the factory is opened only to look up content items,
            // and it is disposed before returning.
            using (IUnitOfWork unitOfWork = this._unitOfWorkFactory.CreateForUpdateCopy())
            {
                ContentItemRepository contentItemRepository = new ContentItemRepository(unitOfWork);

                List<PredefinedPortfolioContent> orderedPredefinedPortfolioContent = predefinedPortfolioContent.OrderBy(pc => pc.SortOrder).ToList();

                // One running counter per parent, with root-level entries grouped under the empty
                // string. Because the input is already ordered by SortOrder, each parent's
                // children get 0, 1, 2… in server order regardless of gaps, e.g. server orders 3,
                // 7, 9 under one parent become 0, 1, 2.
                Dictionary<string, int> sortOrders = orderedPredefinedPortfolioContent.Select(content => content.ParentGid ?? string.Empty).Distinct().ToDictionary(gid => gid, gid => 0);

                foreach (PredefinedPortfolioContent content in orderedPredefinedPortfolioContent)
                {
                    bool isContentInternal = false;

                    //Contents with ContentTypeId >= 256 are modules, contents with ContentTypeId < 256 are documents
                    if (content.ContentTypeId < 256)
                    {
                        ContentItem.ContentItem indexItem = contentItemRepository.GetBy(content.Cid);

                        //if indexItem for a content is not found, then the document has either been deleted or has not been downloaded. So this content is skipped, not added to the portfolio
                        if (indexItem == null)
                        {
                            // Skipping happens before the counter is read, so a missing document
                            // does not consume a sort position.
                            continue;
                        }
                    }

                    string folderName = string.Empty;
                    // Predefined folders carry their name in the Content field, a user's folder and a
                    // sub-product in UrlName (the title that the upload sends); all other types keep an
                    // empty string.
                    if (content.ContentTypeId == (int)DRAVEVIO.DRASALIN.CommunicationModel.Enum.ContentType.PredefinedFolder)
                    {
                        folderName = content.Content;
                    }
                    else if (content.ContentTypeId == (int)DRAVEVIO.DRASALIN.CommunicationModel.Enum.ContentType.Folder
                             || content.ContentTypeId == (int)DRAVEVIO.DRASALIN.CommunicationModel.Enum.ContentType.ObjectData
                             || content.ContentTypeId == (int)DRAVEVIO.DRASALIN.CommunicationModel.Enum.ContentType.SubProduct)
                    {
                        folderName = content.UrlName;
                    }


                    string strPortfolioGid = portfolioId.ToString("N");
                    portfolioContent.Add(new PortfolioContentDTO
                    {
                        LinkedItemType = GetItemTypeForContent(content.ContentTypeId),
                        ContentType = (DRAVEVIO.DRASALIN.CommunicationModel.Enum.ContentType)content.ContentTypeId,
                        PortfolioGid = strPortfolioGid,
                        SortOrder = sortOrders[content.ParentGid ?? string.Empty]++,
                        ContentKey = content.Cid,
                        IsInternal = isContentInternal,
                        AccessLevel = content.AccessLevel,
                        ParentGid = content.ParentGid,
                        FolderName = folderName,
                        CreateDate = content.CreateDate,
                        ModifyDate = content.ModifyDate,
                        Url = content.Url,
                        UrlName = content.UrlName,
                        DravevioDocumentPartId = content.DravevioDocumentPartId,
                        IsVisibleInFavoritesForNonLogged = content.IsVisibleInFavoritesForNonLogged
                    });
                }
            }

            return portfolioContent;
        }

        /// <summary>
        /// Any content type not listed here, including all document types, is treated as a
        /// Document.
        /// </summary>
        private static LinkedItemType GetItemTypeForContent(int contentTypeId)
        {
            switch (contentTypeId)
            {
                case (int)DRAVEVIO.DRASALIN.CommunicationModel.Enum.ContentType.EdgeModule:
                    return LinkedItemType.EdgeModule;
                case (int)DRAVEVIO.DRASALIN.CommunicationModel.Enum.ContentType.PredefinedFolder:
                    return LinkedItemType.PredefinedFolder;
                case (int)DRAVEVIO.DRASALIN.CommunicationModel.Enum.ContentType.IServiceArticle:
                    return LinkedItemType.IServiceArticle;
                case (int)DRAVEVIO.DRASALIN.CommunicationModel.Enum.ContentType.IServiceChecklist:
                    return LinkedItemType.IServiceChecklist;
                case (int)DRAVEVIO.DRASALIN.CommunicationModel.Enum.ContentType.Folder:
                    return LinkedItemType.Folder;
                case (int)DRAVEVIO.DRASALIN.CommunicationModel.Enum.ContentType.ObjectData:
                case (int)DRAVEVIO.DRASALIN.CommunicationModel.Enum.ContentType.SubProduct:
                    return LinkedItemType.SubProduct;
                default:
                    return LinkedItemType.Document;
            }
        }
    }
}

/*
 * Maps documents, local documents and portfolio container DTOs into PortfolioContentBO entries.
 * The first two overloads use the positional constructor with a null first argument and
 * PortfolioKind.Standard, and they differ in key and content type. The DTO overload copies
 * properties one to one, and the list helper applies it to each DTO.
 */
using System.Collections.Generic;
using DRAVEVIO.DRASALIN.CommunicationModel.Enum;
using VelbeVik.Services.Portfolio;

namespace VelbeVik.Services.Document
{
    public static class DocumentsHelpers
    {
        /// <summary>
        /// A null document is accepted. The null-conditional reads then give a null title, id and
        /// part id, and the linked item type stays at its default.
        /// </summary>
        public static PortfolioContentBO CreatePortfolioItem(DocumentItem document)
        {
            return new PortfolioContentBO(
                null,
                document?.Title,
                document?.DravevioDocumentId,
                default(LinkedItemType),
                true,
                false,
                PortfolioKind.Standard,
                ContentType.Document,
                false,
                document?.DravevioDocumentPartId);
        }

        /// <summary>
        /// The key is the Gid in "N" format, 32 hex digits without hyphens, which is the form the
        /// local document repository searches by. User-created documents get
        /// ContentType.UserDocument and all others get ContentType.Document.
        /// </summary>
        public static PortfolioContentBO CreatePortfolioItem(LocalDocumentBO localDocument)
        {
            return new PortfolioContentBO(
                null,
                localDocument.Name,
                localDocument.Gid.ToString("N"),
                LinkedItemType.LocalDocument,
                true,
                false,
                PortfolioKind.Standard,
                localDocument.IsCreatedByUser ? ContentType.UserDocument : ContentType.Document,
                false,
                localDocument.DravevioDocumentPartId);
        }

        public static PortfolioContentBO CreatePortfolioItem(DRAVEVIO.DRASALIN.CommunicationModel.Model.Portfolio.PortfolioContainer item)
        {
            return new PortfolioContentBO
            {
                IsDocument = item.IsDocument,
                ContentKey = item.ContentKey,
                DravevioDocumentPartId = item.DravevioDocumentPartId,
                Type = item.LinkedItemType,
                PortfolioGid = item.PortfolioGid,
                CreateDate = item.CreateDate,
                ModifyDate = item.ModifyDate,
                IsPredefined = item.IsPredefined,
                IsInternal = item.IsInternal,
                Name = item.Name,
                ContentType = item.ContentType,
                IsOfflineAvailable = item.IsOfflineAvailable,
            };
        }

        /// <summary>
        /// Builds the whole list eagerly; a null input throws when the foreach starts.
        /// </summary>
        public static IEnumerable<PortfolioContentBO> CreatePortfolioContentBOList(IEnumerable<DRAVEVIO.DRASALIN.CommunicationModel.Model.Portfolio.PortfolioContainer> portfolioContainerDtoList)
        {
            var list = new List<PortfolioContentBO>();
            foreach (var item in portfolioContainerDtoList)
            {
                list.Add(CreatePortfolioItem(item));
            }
            return list;
        }
    }
}

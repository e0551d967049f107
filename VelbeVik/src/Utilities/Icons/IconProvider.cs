/*
 * Chooses SVG image proxies from SvgImageProvider for documents, portfolio content, containers,
 * local documents and full-text search results, and builds the offline and updated flags for extra
 * icons. The GetIcon overloads dispatch by item kind. Document-backed items go through
 * GetIconByDocumentCategory, and content-type items through GetIconByContentType, so each mapping
 * lives in one place. Only the offline check for documents consults ILocalDocumentService,
 * resolved once in the constructor. The other flags are read straight from the item. Enum values
 * without a case fall back to generic icons instead of failing.
 */
using System;
using DRAVEVIO.DRASALIN.CommunicationModel.Enum;
using DRAVEVIO.DRASALIN.CommunicationModel.Model.Portfolio;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Services.Document;
using VelbeVik.Services.Portfolio;
using VelbeVik.Services.Search;
using VelbeVik.Utilities.Image;

namespace VelbeVik.Utilities.Icons
{
    public class IconProvider : IIconProvider
    {
        /// <summary>
        /// Used only by the overloads that must look up whether a document's file is stored
        /// locally.
        /// </summary>
        private readonly ILocalDocumentService _localDocumentService;

        public IconProvider()
        {
            _localDocumentService = Resolver.Resolve<ILocalDocumentService>();
        }

        public ImageProxy GetIcon(DocumentItem item)
        {
            // The icon depends on Category alone, so two items with the same category always get
            // the same icon.
            return GetIconByDocumentCategory(item.Category);
        }

        public ImageProxy GetIcon(PortfolioContentBO item)
        {
            ImageProxy icon;

            // Documents and external documents use their DocumentCategory. For example, an
            // ExternalDocument whose category is Video gets FileVideoIconSource.
            switch (item.ContentType)
            {
                case ContentType.Document:
                case ContentType.ExternalDocument:
                    icon = GetIconByDocumentCategory(item.DocumentCategory);
                    break;
                case ContentType.ScrollLinkExternal:
                    icon = SvgImageProvider.OpenInExternalBrowserButtonIconSource;
                    break;
                case ContentType.PortfolioContainer:
                    icon = SvgImageProvider.DocumentFolderIconSource;
                    break;
                // Any content type not listed gets the file-style product icon, the same one
                // GetIconByContentType gives PisProduct.
                default:
                    icon = SvgImageProvider.ProductIconSourceFileIconStyle;
                    break;
            }

            return icon;
        }

        public ImageProxy GetIcon(PortfolioContainer item)
        {
            // Only predefined containers are split by IsInternal. IsInternal is not consulted for
            // user-defined ones.
            if (item.IsPredefined)
            {
                return item.IsInternal ? SvgImageProvider.InternalPredefinedPortfolio : SvgImageProvider.PredefinedPortfolio;
            }

            return SvgImageProvider.UserDefinedPortfolio;
        }

        /// <summary>
        /// Every local document gets the same black document icon, whatever its category.
        /// </summary>
        public ImageProxy GetIcon(LocalDocumentBO item)
        {
            return SvgImageProvider.DocumentBlackIconSource;
        }

        /// <summary>
        /// The checks run in priority order and the first one set wins. A result with both Content
        /// and Document gets the content-type icon, not the document one.
        /// </summary>
        public ImageProxy GetIcon(FullTextSearchResultItem item)
        {
            if (item.Content != null)
            {
                return GetIconByContentType(item.Content.Type);
            }

            if (item.Document != null)
            {
                return GetIcon(item.Document);
            }

            if (item.Training != null)
            {
                return SvgImageProvider.TrainingIcon;
            }

            // A PIS result reaching this point has no Content, Document or Training, so it borrows
            // the PisProduct content-type icon.
            if (item is PisSearchItem)
            {
                return GetIconByContentType(ContentType.PisProduct);
            }

            // Reached when the result carries nothing recognisable, for example a plain result
            // with every field null.
            return SvgImageProvider.ErrorIconSource;
        }

        /// <summary>
        /// Several container types share an icon. None, the public types, top-level folders and any
        /// unlisted value all fall to NewPortfolioImageBlack.
        /// </summary>
        public ImageProxy GetIconByPortfolioType(PortfolioContainerType type)
        {
            switch (type)
            {
                case PortfolioContainerType.KeyDocument:
                    return SvgImageProvider.KeyDocumentsIconSource;
                case PortfolioContainerType.CuratedFavoritesPortfolio:
                    return SvgImageProvider.FavoritesImageProxy;
                case PortfolioContainerType.PrivatePortfolio:
                case PortfolioContainerType.CopiedPortfolio:
                case PortfolioContainerType.UserFavoriteFolder:
                    return SvgImageProvider.FileUserIconSource;
                case PortfolioContainerType.UserTopLevelFolder:
                case PortfolioContainerType.None:
                case PortfolioContainerType.PublicPublishedPortfolio:
                case PortfolioContainerType.PublicUnpublishedPortfolio:
                default:
                    return SvgImageProvider.NewPortfolioImageBlack;
            }
        }

        /// <summary>
        /// Icons come from current design.
        /// </summary>
        /// <param name="contentType">Content type.</param>
        /// <returns>An image proxy with an icon suitable for the specified content type.</returns>
        public ImageProxy GetIconByContentType(ContentType contentType)
        {
            // Product, Category and any unlisted type share ProductFamilyIconSource24. Only
            // PisProduct gets the file-style product icon.
            switch (contentType)
            {
                case ContentType.Application:
                    return SvgImageProvider.ApplicationIconSource;
                case ContentType.Base:
                    return SvgImageProvider.InstallBaseIconSource;
                case ContentType.Service:
                    return SvgImageProvider.ServiceOfferingIconSource;
                case ContentType.Industry:
                    return SvgImageProvider.IndustryIconSource;
                case ContentType.PisProduct:
                    return SvgImageProvider.ProductIconSourceFileIconStyle;
                case ContentType.Product:
                case ContentType.Category:
                default:
                    return SvgImageProvider.ProductFamilyIconSource24;
            }
        }

        /// <summary>
        /// Gets icon image source for the specified type of documents
        /// </summary>
        /// <param name="category">Category of documents</param>
        /// <returns>Image with an icon suitable for the specified category.</returns>
        public ImageProxy GetIconByDocumentCategory(DocumentCategory category)
        {
            // The folder icon is the starting value and is returned unchanged for a category with
            // no case, since the switch has no default. Unknown, by contrast, is mapped explicitly
            // to the generic document icon.
            var icon = SvgImageProvider.DocumentFolderIconSource;

            switch (category)
            {
                case DocumentCategory.Catalog:
                    icon = SvgImageProvider.FileCatalogueIconSource;
                    break;
                case DocumentCategory.Brochure:
                    icon = SvgImageProvider.FileBrochureIconSource;
                    break;
                case DocumentCategory.Datasheet:
                    icon = SvgImageProvider.FileDataSheetIconSource;
                    break;
                case DocumentCategory.DeclarationOfConformity:
                    icon = SvgImageProvider.FileDeclarationOfConformityIconSource;
                    break;
                case DocumentCategory.Instruction:
                    icon = SvgImageProvider.FileInstructionIconSource;
                    break;
                case DocumentCategory.Manual:
                    icon = SvgImageProvider.FileManualIconSource;
                    break;
                case DocumentCategory.Presentation:
                    icon = SvgImageProvider.FilePresentationIconSource;
                    break;
                case DocumentCategory.ProductGuide:
                    icon = SvgImageProvider.FileProductGuideIconSource;
                    break;
                case DocumentCategory.TechnicalPublication:
                    icon = SvgImageProvider.FileTechnicalPublicationIconSource;
                    break;
                case DocumentCategory.Video:
                    icon = SvgImageProvider.FileVideoIconSource;
                    break;
                case DocumentCategory.Guide:
                    icon = SvgImageProvider.FileGuideIconSource;
                    break;
                case DocumentCategory.TechnicalSpecification:
                    icon = SvgImageProvider.FileTechnicalSpecification;
                    break;
                case DocumentCategory.Certificate:
                    icon = SvgImageProvider.FileCertificateIconSource;
                    break;
                case DocumentCategory.CheckList:
                    icon = SvgImageProvider.FileCheckListIconSource;
                    break;
                case DocumentCategory.Leaflet:
                    icon = SvgImageProvider.FileLeafletIconSource;
                    break;
                case DocumentCategory.ReferenceCaseStudy:
                    icon = SvgImageProvider.FileReferenceCaseStudyIconSource;
                    break;
                case DocumentCategory.ReferenceList:
                    icon = SvgImageProvider.FileReferenceListIconSource;
                    break;
                // Legal has no dedicated icon and shares the generic document icon with the
                // catch-all group below.
                case DocumentCategory.Legal:
                    icon = SvgImageProvider.DocumentIconFileIconStyleSource;
                    break;
                case DocumentCategory.FAQ:
                    icon = SvgImageProvider.FileFAQIconSource;
                    break;
                case DocumentCategory.List:
                    icon = SvgImageProvider.FileListIconSource;
                    break;
                case DocumentCategory.Certification:
                case DocumentCategory.RuleSet:
                case DocumentCategory.Application:
                case DocumentCategory.ProductConfigurationTool:
                case DocumentCategory.Drawing:
                case DocumentCategory.Software:
                    // no specific icon for the rest of document categories -> generic one
                    icon = SvgImageProvider.DocumentIconFileIconStyleSource;
                    break;
                // Unknown is listed separately but ends with the same generic icon as the group
                // above, not the folder fallback.
                case DocumentCategory.Unknown:
                    icon = SvgImageProvider.DocumentIconFileIconStyleSource;
                    break;
            }

            // Never null, as long as the SvgImageProvider members themselves are set.
            return icon;
        }

        /// <summary>
        /// Compose set of additional icons based on item state, like is available or updated.
        /// </summary>
        /// <returns>The additional elements icon.</returns>
        /// <param name="item">Full text search result item.</param>
        public IconAdditionalElementModel GetAdditionalElementsIcon(FullTextSearchResultItem item)
        {
            // Both flags start false. A result with neither Document nor Content, such as a
            // training or PIS item, therefore reports neither flag.
            var isUpdated = false;
            var isOfflineAvailable = false;

            // Document is tested before Content here, the reverse of GetIcon. A result carrying
            // both gets its icon from Content but its flags from Document.
            if (item.Document != null)
            {
                // Offline state comes from the local document service by document id and part id,
                // while the updated state is the document's own flag.
                isOfflineAvailable = _localDocumentService.IsOfflineAvailable(item.Document.DravevioDocumentId, item.Document.DravevioDocumentPartId);
                isUpdated = item.Document.IsUpdated;
            }
            else if(item.Content != null)
            {
                // Everything marked as Content is available offline (app media files are part of the application package)
                isOfflineAvailable = true;
            }

            // Content results always report IsUpdated as false, because only the Document branch
            // sets it.
            var icons = new IconAdditionalElementModel
            {
                IsAvailableOffline = isOfflineAvailable,
                IsUpdated = isUpdated
            };

            return icons;
        }

        /// <summary>
        /// Compose set of additional icons based on item state, like is available or updated.
        /// </summary>
        /// <returns>The additional elements icon.</returns>
        /// <param name="item">Document item.</param>
        public IconAdditionalElementModel GetAdditionalElementsIcon(DocumentItem item)
        {
            // Offline availability is looked up through the local service by id and part id on
            // every call, rather than read from the item.
            var icons = new IconAdditionalElementModel
            {
                IsAvailableOffline = _localDocumentService.IsOfflineAvailable(item.DravevioDocumentId, item.DravevioDocumentPartId),
                IsUpdated = item.IsUpdated
            };
            return icons;
        }

        /// <summary>
        /// Compose set of additional icons based on item state, like is available or updated.
        /// </summary>
        /// <returns>The additional elements icon.</returns>
        /// <param name="item">Content item.</param>
        public IconAdditionalElementModel GetAdditionalElementsIcon(PortfolioContentBO item)
        {
            // Both flags are copied from the item as it stands, with no service lookup, unlike the
            // DocumentItem overload.
            var icons = new IconAdditionalElementModel
            {
                IsAvailableOffline = item.IsOfflineAvailable,
                IsUpdated = item.IsUpdated
            };

            return icons;
        }
    }
}

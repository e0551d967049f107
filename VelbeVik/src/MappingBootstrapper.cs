/*
 * Registers the AutoMapper maps that convert between service-layer portfolio, document, PDF,
 * product and partner types and their communication-model DTOs. InitializeMappings sets the static
 * Mapper in one call, so it has to run before any Mapper.Map use. String Gids become Guids and
 * back through the WithStringToGuid and WithGuidToString extensions. A portfolio's Kind is derived
 * from its Name by a private resolver.
 */
using VelbeVik.Services.Document;
using VelbeVik.Services.Pdf;
using VelbeVik.Services.Portfolio;
using VelbeVik.Services.Product;
using DRAVEVIO.DRASALIN.CommunicationModel;
using DRAVEVIO.DRASALIN.Common.Helper;
using AutoMapper;
using System;
using DRAVEVIO.DRASALIN.CommunicationModel.Enum;
using ContentType = DRAVEVIO.DRASALIN.CommunicationModel.Enum.ContentType;
using PortfolioContentDto = DRAVEVIO.DRASALIN.CommunicationModel.Model.Portfolio.PortfolioContent;
using PortfolioMetaDto = DRAVEVIO.DRASALIN.CommunicationModel.Model.Portfolio.PortfolioMeta;
using PortfolioUploadDto = DRAVEVIO.DRASALIN.CommunicationModel.Model.Portfolio.PortfolioUpload;
using ContentItemDto = DRAVEVIO.DRASALIN.CommunicationModel.Model.ContentItem;
using GeoCoordinates = DRAVEVIO.DRASALIN.CommunicationModel.Model.GeoCoordinates;
using PartnerDto = DRAVEVIO.DRASALIN.CommunicationModel.Model.Partners.Partner;
using PartnerWithProductCidsDto = DRAVEVIO.DRASALIN.CommunicationModel.Model.Partners.PartnerWithProductCids;

namespace VelbeVik
{
    public static class MappingBootstrapper
    {
        public static void InitializeMappings() {

            // Mapper.Initialize sets the whole static configuration at once, so every map must be
            // declared inside this one lambda.
            Mapper.Initialize(cfg =>
            {
                cfg.UsePublicSourceExtensionMethodsOnly();

                // Forward, the string Gid is turned into a Guid and Kind is computed from Name. On
                // the reverse map the Guid goes back to a string.
                cfg.CreateMap<Portfolio, PortfolioMetaDto>().WithStringToGuid(x => x.Gid, y => y.Gid)
                .ForMember(x => x.Kind, opt => opt.MapFrom(s => PortfolioNameToKindResolver(s)))
                .ReverseMap()
                .WithGuidToString(x => x.Gid, y => y.Gid);

                cfg.CreateMap<PortfolioContent, PortfolioContentDto>().ReverseMap()
                .ForMember(x => x.LinkedItemType, opt => opt.MapFrom(pcd => pcd.LinkedItemType));

                // IsDocument is true only for PDF or LocalDocument content. The reverse map fills
                // FolderName from Name and LinkedItemType from Type.
                cfg.CreateMap<PortfolioContentDto, PortfolioContentBO>().ForMember(x => x.IsDocument, opt => opt.MapFrom(pcd => pcd.ContentType == ContentType.PDF || pcd.ContentType == ContentType.LocalDocument))
                .ForMember(x => x.Type, opt => opt.MapFrom(pcd => pcd.LinkedItemType))
                .WithStringToGuid(x => x.PortfolioGid, y => y.PortfolioGid)
                .ReverseMap().ForMember(x => x.LinkedItemType, opt => opt.MapFrom(pcb => pcb.Type))
                .ForMember(x => x.FolderName, opt => opt.MapFrom(pcd => pcd.Name))
                .WithGuidToString(x => x.PortfolioGid, y => y.PortfolioGid);

                // ContentTypeId carries the enum's integer value, and CID comes from ContentKey.
                cfg.CreateMap<PortfolioContentDto, ContentItemDto>()
                .ForMember(x => x.CID, opt => opt.MapFrom(pcd => pcd.ContentKey))
                .ForMember(x => x.ContentTypeId, opt => opt.MapFrom(pcd => (int) pcd.ContentType));

                cfg.CreateMap<PortfolioMetaDto, PortfolioUploadDto>().WithGuidToString(pud => pud.Gid, pmd => pmd.Gid);

                // PdfPage and PdfPageNO both hold their Gids as Guid, so they map as they are.
                cfg.CreateMap<PdfPage, PdfPageNO>().ReverseMap();

                cfg.CreateMap<LocalDocument, LocalDocumentBO>().WithStringToGuid(ld => ld.Gid, ldd => ldd.Gid)
                .ReverseMap()
                .WithGuidToString(ld => ld.Gid, ldd => ldd.Gid);

                // Every DocumentItem becomes PDF content with IsDocument true and its
                // DravevioDocumentId as ContentKey.
                cfg.CreateMap<DocumentItem, PortfolioContentBO>().ForMember(pcb => pcb.ContentKey, opt => opt.MapFrom(di => di.DravevioDocumentId))
                .ForMember(pcb => pcb.ContentType, opt => opt.MapFrom(src => ContentType.PDF))
                .ForMember(pcb => pcb.IsDocument, opt => opt.MapFrom(src => true));

                // UrlName keeps the name only for links. For example, a Link item named "Guide"
                // gets UrlName "Guide", and any other content type gets an empty string.
                cfg.CreateMap<PortfolioContentBO, PortfolioContentDto>()
                .ForMember(pcd => pcd.UrlName, opt => opt.MapFrom(pcb => ((int) pcb.ContentType == (int) ContentType.Link) ? pcb.Name : string.Empty))
                .ForMember(pcd => pcd.LinkedItemType, opt => opt.MapFrom(pcb => pcb.Type))
                .WithGuidToString(pcd => pcd.PortfolioGid, opt => opt.PortfolioGid);

                cfg.CreateMap<ProductStatistics, ProductStatisticsDTO>().ReverseMap();

                // Location is built as a new GeoCoordinates from the separate Latitude and
                // Longitude fields.
                cfg.CreateMap<Services.Partner.PartnerData, PartnerDto>().ForMember(d => d.Location, opt => opt.MapFrom(s => new GeoCoordinates { Latitude = s.Latitude, Longitude = s.Longitude }));
                cfg.CreateMap<PartnerWithProductCidsDto, Services.Partner.PartnerData>();
            });
        }

        /// <summary>
        /// Returns object so the result can be passed to MapFrom. Matching is exact and
        /// case-sensitive. "favorites" or a null name falls to default and gives Normal.
        /// </summary>
        private static object PortfolioNameToKindResolver(Portfolio p)
        {
            switch (p.Name)
            {
                case "Favorites":
                    return PortfolioKind.Favorites;
                case "KeyDocuments":
                    return PortfolioKind.KeyDocuments;
                case "ExclusiveDocuments":
                    return PortfolioKind.ExclusiveDocuments;

                default:
                    return PortfolioKind.Normal;
            }
        }
    }

    /// <summary>
    /// Has no members of its own, so only its type tells it apart from other exceptions.
    /// </summary>
    public class HackExitException : Exception { }
}

/*
 * Builds a single AutoMapper configuration that converts between the service-side portfolio,
 * document, product, partner and case study types and their communication-model counterparts. It
 * then stores the resulting mapper in two static fields. InitializeMappings must run before any
 * MappingExtensions call reaches the mapper, because neither static Mapper field is set until it
 * does. String identifiers and Guids are converted through the WithStringToGuid and
 * WithGuidToString extensions. Two private helpers compute derived member values while mapping
 * runs.
 */
using DRAVEVIO.DRASALIN.CommunicationModel;
using DRAVEVIO.DRASALIN.CommunicationModel.Enum;
using VelbeVik.Services.Document;
using VelbeVik.Services.Partner;
using VelbeVik.Services.Portfolio;
using System;
using AutoMapper;
using DRAVEVIO.DRASALIN.CommunicationModel.Model;
using DRAVEVIO.DRASALIN.CommunicationModel.Model.Partners;
using DRAVEVIO.DRASALIN.CommunicationModel.Model.Portfolio;
using VelbeVik.Services.CaseStudies;
using VelbeVik.Services.Product;
using System.Linq.Expressions;
using ContentType = DRAVEVIO.DRASALIN.CommunicationModel.Enum.ContentType;
using static VelbeVik.Services.Partner.PartnerData;

namespace VelbeVik.Services.Utilities
{
    using ContentItem = DRAVEVIO.DRASALIN.CommunicationModel.Model.ContentItem;
    public static class MappingBootstrapper
    {
        /// <summary>
        /// Kept so the built configuration can be returned; each call to InitializeMappings
        /// replaces both this and Mapper.
        /// </summary>
        private static MapperConfiguration Configuration;
        /// <summary>
        /// Null until InitializeMappings has run.
        /// </summary>
        public static IMapper Mapper;

        public static MapperConfiguration InitializeMappings()
        {
            Configuration = new MapperConfiguration(cfg =>
            {
                DRAVEVIO.DRASALIN.Common.Helper.MappingExtensions.UsePublicSourceExtensionMethodsOnly(cfg);
                // Gid is a string on Portfolio and a Guid on PortfolioMeta, so each direction gets
                // its own converter. Kind is derived from the portfolio name rather than copied.
                cfg.CreateMap<Portfolio.Portfolio, PortfolioMeta>()
                    .WithStringToGuid(pm => pm.Gid, p=>p.Gid)
                    .ForMember(pm=> pm.Kind, opt => opt.MapFrom(s => PortfolioNameToKindResolver(s)))  //PortfolioKind.Document  c'est un enum ne pas utiliser string
                    .ReverseMap().WithGuidToString(p=>p.Gid, pm=>pm.Gid);

                cfg.CreateMap<Portfolio.PortfolioContent, DRAVEVIO.DRASALIN.CommunicationModel.Model.Portfolio.PortfolioContent>()
                    .ReverseMap().ForMember(pc => pc.LinkedItemType, opt => opt.MapFrom(pcd => pcd.LinkedItemType));

                // IsDocument is true only for File and FilesGroup content, so a Plugin item maps
                // to false. The reverse map writes Name into FolderName and Type back into
                // LinkedItemType.
                cfg.CreateMap<DRAVEVIO.DRASALIN.CommunicationModel.Model.Portfolio.PortfolioContent, PortfolioContentBO>()
                    .ForMember(pcb => pcb.IsDocument, opt => opt.MapFrom(pcd => pcd.ContentType == ContentType.FilesGroup || pcd.ContentType == ContentType.File))
                    .ForMember(pcb => pcb.Type, opt => opt.MapFrom(pcd => pcd.LinkedItemType))
                    .WithStringToGuid(pcb => pcb.PortfolioGid, pcd => pcd.PortfolioGid)
                    .ReverseMap().ForMember(pcd => pcd.LinkedItemType, opt => opt.MapFrom(pcb => pcb.Type))
                    .ForMember(pcd => pcd.FolderName, opt => opt.MapFrom(pcb => pcb.Name))  //POrtfolio Content mapper
                    .WithGuidToString(pcd => pcd.PortfolioGid, pcb => pcb.PortfolioGid);

                // ContentTypeId takes the enum's underlying integer rather than its name.
                cfg.CreateMap<Portfolio.PortfolioContent, ContentItem>()
                    .ForMember(cid => cid.CID, opt => opt.MapFrom(pcd => pcd.ContentKey))
                    .ForMember(cid => cid.ContentTypeId, opt => opt.MapFrom(pcd => (int)pcd.ContentType));

                cfg.CreateMap<PortfolioMeta, PortfolioUpload>()
                    .WithGuidToString(pud => pud.Gid, pmd => pmd.Gid);

                cfg.CreateMap<LocalDocument, LocalDocumentBO>()
                   .WithStringToGuid(ldd => ldd.Gid, ld => ld.Gid)
                   .ReverseMap().WithGuidToString(ld => ld.Gid, ldd => ldd.Gid);

                // A DocumentItem is always treated as a single file: ContentType is fixed to File
                // and IsDocument to true, whatever the source holds.
                cfg.CreateMap<DocumentItem, PortfolioContentBO>()
                    .ForMember(pcb => pcb.ContentKey, opt => opt.MapFrom(di => di.DravevioDocumentId))
                    .ForMember(pcb => pcb.ContentType, opt => opt.MapFrom(src => ContentType.File))
                    .ForMember(pcb => pcb.IsDocument, opt => opt.MapFrom(src => true));

                // UrlName is filled only for plugin content. For example, a File item named Report
                // gets an empty UrlName, while a Plugin named Report gets Report.
                cfg.CreateMap<PortfolioContentBO, Portfolio.PortfolioContent>()
                    .ForMember(pcd => pcd.UrlName, opt => opt.MapFrom(pcb => pcb.ContentType == ContentType.Plugin ? pcb.Name : string.Empty))
                    .ForMember(pcd => pcd.LinkedItemType, opt => opt.MapFrom(pcb => pcb.Type))
                    .WithGuidToString(pcd => pcd.PortfolioGid, opt => opt.PortfolioGid);

                cfg.CreateMap<ProductStatistics, ProductStatisticsDTO>().ReverseMap();

                // Latitude and Longitude are flat on PartnerData, so Location is built as a new
                // GeoCoordinates from them.
                cfg.CreateMap<PartnerData, DRAVEVIO.DRASALIN.CommunicationModel.Model.Partners.Partner>()
                    .ForMember(d => d.Location, opt => opt.MapFrom(s => new GeoCoordinates
                    {
                        Latitude = s.Latitude,
                        Longitude = s.Longitude
                    }));

                cfg.CreateMap<PartnerWithProductCids, PartnerData>();

                // IsDigitalSolution is a bool on CaseStudy and a YES or NO string on the DTO.
                cfg.CreateMap<CaseStudy, CaseStudyDto>().ForMember(pm => pm.IsDigitalSolution,
                    opt => opt.MapFrom(s => IsDigitalSolution(s.IsDigitalSolution)));

            }); //mapper end

            // The mapper can only be created once the configuration lambda has finished
            // registering every map.
            Mapper = Configuration.CreateMapper();
            // The map configuration above already ran MappingExtensions' static constructor, which
            // copied the mapper while it was still null.
            MappingExtensions.Mapper = Mapper;

            return Configuration;
        }

        /// <summary>
        /// The name is compared exactly and case-sensitively, so "favorites" or a null name falls
        /// through to PortfolioKind.Document. The enum value is returned boxed as object.
        /// </summary>
        private static object PortfolioNameToKindResolver(Portfolio.Portfolio p)
        {
            switch (p.Name)
            {
                case "Favorites":
                    return PortfolioKind.Favorites;

                case "KeyDocuments":
                    return PortfolioKind.KeyDocuments;

                case "ExclusiveDocuments":
                    return PortfolioKind.ExclusiveDocoments;

                default:
                    return PortfolioKind.Document;

            }
        }

        private static string IsDigitalSolution(bool isDigitalSolution)
        {
            if (isDigitalSolution)
                return "YES";

            return "NO";
        }
    } //mapping class
} //namespace

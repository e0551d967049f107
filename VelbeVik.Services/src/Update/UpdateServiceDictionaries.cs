/*
 * Three lookup tables tie each update job to what it handles: the record type the job fills, a
 * deferred localized caption, and the route from a table name back to its job. The type map and
 * the table-name map hold the same 25 job/type pairs. So UpdateJobToTypeMap, then
 * TableInfoRetriever.GetTableName, then TableNameToUpdateJobMap leads back to the starting job.
 * The caption map covers those 25 jobs plus UploadPersonalPortfolios and SubProductUpdate, which
 * have no record type. Nothing is shared between reads: each property builds a fresh dictionary
 * every time it is accessed.
 */
using System;
using System.Collections.Generic;
using VelbeVik.Services.ContentItem;
using VelbeVik.Services.Document;
using VelbeVik.Services.Events;
using VelbeVik.Services.Image;
using VelbeVik.Services.Label;
using VelbeVik.Services.Language;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.News;
using VelbeVik.Services.Partner;
using VelbeVik.Services.Portfolio;
using VelbeVik.Services.PriceList;
using VelbeVik.Services.Training;
using VelbeVik.Services.Tools;
using VelbeVik.Services.ProductComments;
using VelbeVik.Services.SvgIcons;
using VelbeVik.Services.StartupAndConfig;
using VelbeVik.Services.Utilities.DataAccess;
using VelbeVik.Services.CaseStudies;
using VelbeVik.Services.Webinars;
using VelbeVik.SubViews.DashboardDynamicTiles;

namespace VelbeVik.Services.Update
{
    /// <summary>
    /// A new job with a record type needs matching entries in both UpdateJobToTypeMap and
    /// TableNameToUpdateJobMap, or the round trip from job to table name and back breaks for it.
    /// The members are expression-bodied, so any change a caller makes to a returned dictionary is
    /// gone on the next read. Repeated reads also repeat all the construction work, so code doing
    /// many lookups should keep one instance.
    /// </summary>
    public static class UpdateServiceDictionaries
    {
        /// <summary>
        /// Built anew on each read, with 25 entries mapping a job to one record type. Indexing with
        /// a job that is absent here, such as UploadPersonalPortfolios or SubProductUpdate, throws
        /// KeyNotFoundException, so code that walks every job should use TryGetValue. Example:
        /// reading UpdateJob.News yields typeof(NewsItem). Passing that type to
        /// TableInfoRetriever.GetTableName gives the key under which TableNameToUpdateJobMap
        /// returns UpdateJob.News again. Two entries must never share a job, because the collection
        /// initializer calls Add and a duplicate key throws ArgumentException on every read.
        /// </summary>
        public static Dictionary<UpdateService.UpdateJob, Type> UpdateJobToTypeMap => new Dictionary<UpdateService.UpdateJob, Type>()
                                                                                                                 {
                                                                                                                     {
                                                                                                                         UpdateService.UpdateJob.Countries, typeof(CountryItem)
                                                                                                                     },
                                                                                                                     {
                                                                                                                         UpdateService.UpdateJob.AppConfiguration, typeof(AppConfiguration)
                                                                                                                     },
                                                                                                                     {
                                                                                                                         UpdateService.UpdateJob.Languages, typeof(LanguageItem)
                                                                                                                     },
                                                                                                                     {
                                                                                                                         UpdateService.UpdateJob.Tools, typeof(ToolItem)
                                                                                                                     },
                                                                                                                     {
                                                                                                                         UpdateService.UpdateJob.Content, typeof(ContentItem.ContentItem)
                                                                                                                     },
                                                                                                                     {
                                                                                                                         UpdateService.UpdateJob.Images, typeof(OfflineImageSize)
                                                                                                                     },
                                                                                                                     {
                                                                                                                         UpdateService.UpdateJob.Navigation, typeof(NavigationItem)
                                                                                                                     },
                                                                                                                     {
                                                                                                                         UpdateService.UpdateJob.Labels, typeof(LocalizedLabel)
                                                                                                                     },
                                                                                                                     {
                                                                                                                         UpdateService.UpdateJob.Documents, typeof(DocumentItem)
                                                                                                                     },
                                                                                                                     {
                                                                                                                         UpdateService.UpdateJob.News, typeof(NewsItem)
                                                                                                                     },
                                                                                                                     {
                                                                                                                         UpdateService.UpdateJob.Events, typeof(EventItem)
                                                                                                                     },
                                                                                                                     {
                                                                                                                         UpdateService.UpdateJob.PredefinedPortfolios, typeof(Portfolio.Portfolio)
                                                                                                                     },
                                                                                                                     {
                                                                                                                         UpdateService.UpdateJob.ContentDocumentsMap, typeof(ContentDocumentsMap)
                                                                                                                     },
                                                                                                                     {
                                                                                                                         UpdateService.UpdateJob.Trainings, typeof(TrainingItem)
                                                                                                                     },
                                                                                                                     {
                                                                                                                         UpdateService.UpdateJob.TrainingsProductMaps, typeof(TrainingProductMap)
                                                                                                                     },
                                                                                                                     {
                                                                                                                         UpdateService.UpdateJob.Partners, typeof(PartnerData)
                                                                                                                     },
                                                                                                                     {
                                                                                                                         UpdateService.UpdateJob.ContentItemIndustries, typeof(ContentItemIndustries)
                                                                                                                     },
                                                                                                                     {
                                                                                                                         UpdateService.UpdateJob.ContentItemIAServices, typeof(ContentItemIAServices)
                                                                                                                     },
                                                                                                                     {
                                                                                                                         UpdateService.UpdateJob.ContentItemRelationships, typeof(ContentItemRelationships)
                                                                                                                     },
                                                                                                                     {
                                                                                                                         UpdateService.UpdateJob.ProductComments, typeof(ProductComment)
                                                                                                                     },
                                                                                                                     {
                                                                                                                         UpdateService.UpdateJob.CaseStudy, typeof(CaseStudy)
                                                                                                                     },
                                                                                                                     {
                                                                                                                         UpdateService.UpdateJob.Webinar, typeof(Webinar)
                                                                                                                     },
                                                                                                                     {
                                                                                                                         UpdateService.UpdateJob.PriceList, typeof(PriceItem)
                                                                                                                     },
                                                                                                                     {
                                                                                                                         UpdateService.UpdateJob.DashboardDynamicTiles, typeof(DashboardUrlTile)
                                                                                                                     },
                                                                                                                     {
                                                                                                                         UpdateService.UpdateJob.SvgIcon, typeof(SvgIcon)
                                                                                                                     }
                                                                                                                 };

        /// <summary>
        /// Values are functions, not strings, so Localize runs only when a caller invokes one. Each
        /// call resolves the caption at that moment, not when the dictionary was built. Keys are
        /// "Update_" plus a name that mostly matches the job, but SubProductUpdate maps to
        /// "Update_SubProducts". Its 27 entries include every job in UpdateJobToTypeMap plus
        /// UploadPersonalPortfolios and SubProductUpdate, so this is the only one of the three maps
        /// that covers every listed job. Example: UpdateJobToLabelMap[UpdateJob.News]() calls
        /// "Update_News".Localize().
        /// </summary>
        public static Dictionary<UpdateService.UpdateJob, Func<string>> UpdateJobToLabelMap => new Dictionary<UpdateService.UpdateJob, Func<string>>()
                                                                                                                         {
                                                                                                                             {
                                                                                                                                 UpdateService.UpdateJob.AppConfiguration, () => "Update_AppConfiguration".Localize()
                                                                                                                             },
                                                                                                                             {
                                                                                                                                 UpdateService.UpdateJob.Countries, () => "Update_Countries".Localize()
                                                                                                                             },
                                                                                                                             {
                                                                                                                                 UpdateService.UpdateJob.Languages, () => "Update_Languages".Localize()
                                                                                                                             },
                                                                                                                             {
                                                                                                                                 UpdateService.UpdateJob.UploadPersonalPortfolios, () => "Update_UploadPersonalPortfolios".Localize()
                                                                                                                             },
                                                                                                                             {
                                                                                                                                 UpdateService.UpdateJob.Content, () => "Update_Content".Localize()
                                                                                                                             },
                                                                                                                             {
                                                                                                                                 UpdateService.UpdateJob.Navigation, () => "Update_Navigation".Localize()
                                                                                                                             },
                                                                                                                             {
                                                                                                                                 UpdateService.UpdateJob.Documents, () => "Update_Documents".Localize()
                                                                                                                             },
                                                                                                                             {
                                                                                                                                 UpdateService.UpdateJob.Labels, () => "Update_Labels".Localize()
                                                                                                                             },
                                                                                                                             {
                                                                                                                                 UpdateService.UpdateJob.News, () => "Update_News".Localize()
                                                                                                                             },
                                                                                                                             {
                                                                                                                                 UpdateService.UpdateJob.Events, () => "Update_Events".Localize()
                                                                                                                             },
                                                                                                                             {
                                                                                                                                 UpdateService.UpdateJob.Tools, () => "Update_Tools".Localize()
                                                                                                                             },
                                                                                                                             {
                                                                                                                                 UpdateService.UpdateJob.Images, () => "Update_Images".Localize()
                                                                                                                             },
                                                                                                                             {
                                                                                                                                 UpdateService.UpdateJob.PredefinedPortfolios, () => "Update_PredefinedPortfolios".Localize()
                                                                                                                             },
                                                                                                                             {
                                                                                                                                 UpdateService.UpdateJob.ContentDocumentsMap, () => "Update_ContentDocumentsMap".Localize()
                                                                                                                             },
                                                                                                                             {
                                                                                                                                 UpdateService.UpdateJob.SubProductUpdate, () => "Update_SubProducts".Localize()
                                                                                                                             },
                                                                                                                             {
                                                                                                                                 UpdateService.UpdateJob.Partners, () => "Update_Partners".Localize()
                                                                                                                             },
                                                                                                                             {
                                                                                                                                 UpdateService.UpdateJob.Trainings, () => "Update_Trainings".Localize()
                                                                                                                             },
                                                                                                                             {
                                                                                                                                 UpdateService.UpdateJob.TrainingsProductMaps, () => "Update_TrainingsProductsMaps".Localize()
                                                                                                                             },
                                                                                                                             {
                                                                                                                                 UpdateService.UpdateJob.ContentItemIndustries, () => "Update_ContentItemIndustries".Localize()
                                                                                                                             },
                                                                                                                             {
                                                                                                                                 UpdateService.UpdateJob.ContentItemIAServices, () => "Update_ContentItemIAServices".Localize()
                                                                                                                             },
                                                                                                                             {
                                                                                                                                 UpdateService.UpdateJob.ContentItemRelationships, () => "Update_ContentItemRelationships".Localize()
                                                                                                                             },
                                                                                                                             {
                                                                                                                                 UpdateService.UpdateJob.ProductComments, () => "Update_ProductComments".Localize()
                                                                                                                             },
                                                                                                                             {
                                                                                                                                 UpdateService.UpdateJob.CaseStudy, () => "Update_CaseStudy".Localize()
                                                                                                                             },
                                                                                                                             {
                                                                                                                                 UpdateService.UpdateJob.Webinar, () => "Update_Webinar".Localize()
                                                                                                                             },
                                                                                                                             {
                                                                                                                                 UpdateService.UpdateJob.PriceList, () => "Update_PriceList".Localize()
                                                                                                                             },
                                                                                                                             {
                                                                                                                                 UpdateService.UpdateJob.DashboardDynamicTiles, () => "Update_DashboardDynamicTiles".Localize()
                                                                                                                             },
                                                                                                                             {
                                                                                                                                 UpdateService.UpdateJob.SvgIcon, () => "Update_SvgIcon".Localize()
                                                                                                                             }
                                                                                                                         };

        /// <summary>
        /// Each read calls TableInfoRetriever.GetTableName 25 times and keys the new dictionary by
        /// the returned names. It is the inverse of UpdateJobToTypeMap: the same 25 type/job pairs,
        /// in a slightly different order that has no effect on lookups. If two types resolved to
        /// the same table name, Add would throw ArgumentException on every read, so the table names
        /// of these types must stay distinct. Keys use the default case-sensitive string comparer,
        /// so a name that differs only in case is not found. Example: the name for typeof(SvgIcon)
        /// returns UpdateJob.SvgIcon.
        /// </summary>
        public static Dictionary<string, UpdateService.UpdateJob> TableNameToUpdateJobMap => new Dictionary<string, UpdateService.UpdateJob>()
                                                                                                                 {
                                                                                                                     {
                                                                                                                         TableInfoRetriever.GetTableName(typeof(CountryItem)), UpdateService.UpdateJob.Countries
                                                                                                                     },
                                                                                                                     {
                                                                                                                         TableInfoRetriever.GetTableName(typeof(AppConfiguration)), UpdateService.UpdateJob.AppConfiguration
                                                                                                                     },
                                                                                                                     {
                                                                                                                         TableInfoRetriever.GetTableName(typeof(LanguageItem)), UpdateService.UpdateJob.Languages
                                                                                                                     },
                                                                                                                     {
                                                                                                                         TableInfoRetriever.GetTableName(typeof(ToolItem)), UpdateService.UpdateJob.Tools
                                                                                                                     },
                                                                                                                     {
                                                                                                                         TableInfoRetriever.GetTableName(typeof(ContentItem.ContentItem)), UpdateService.UpdateJob.Content
                                                                                                                     },
                                                                                                                     {
                                                                                                                         TableInfoRetriever.GetTableName(typeof(OfflineImageSize)), UpdateService.UpdateJob.Images
                                                                                                                     },
                                                                                                                     {
                                                                                                                         TableInfoRetriever.GetTableName(typeof(NavigationItem)), UpdateService.UpdateJob.Navigation
                                                                                                                     },
                                                                                                                     {
                                                                                                                         TableInfoRetriever.GetTableName(typeof(LocalizedLabel)), UpdateService.UpdateJob.Labels
                                                                                                                     },
                                                                                                                     {
                                                                                                                         TableInfoRetriever.GetTableName(typeof(DocumentItem)), UpdateService.UpdateJob.Documents
                                                                                                                     },
                                                                                                                     {
                                                                                                                         TableInfoRetriever.GetTableName(typeof(NewsItem)), UpdateService.UpdateJob.News
                                                                                                                     },
                                                                                                                     {
                                                                                                                         TableInfoRetriever.GetTableName(typeof(EventItem)), UpdateService.UpdateJob.Events
                                                                                                                     },
                                                                                                                     {
                                                                                                                         TableInfoRetriever.GetTableName(typeof(Portfolio.Portfolio)), UpdateService.UpdateJob.PredefinedPortfolios
                                                                                                                     },
                                                                                                                     {
                                                                                                                         TableInfoRetriever.GetTableName(typeof(PartnerData)), UpdateService.UpdateJob.Partners
                                                                                                                     },
                                                                                                                     {
                                                                                                                         TableInfoRetriever.GetTableName(typeof(ContentDocumentsMap)), UpdateService.UpdateJob.ContentDocumentsMap
                                                                                                                     },
                                                                                                                     {
                                                                                                                         TableInfoRetriever.GetTableName(typeof(TrainingItem)), UpdateService.UpdateJob.Trainings
                                                                                                                     },
                                                                                                                     {
                                                                                                                         TableInfoRetriever.GetTableName(typeof(TrainingProductMap)), UpdateService.UpdateJob.TrainingsProductMaps
                                                                                                                     },
                                                                                                                     {
                                                                                                                         TableInfoRetriever.GetTableName(typeof(ContentItemIndustries)), UpdateService.UpdateJob.ContentItemIndustries
                                                                                                                     },
                                                                                                                     {
                                                                                                                         TableInfoRetriever.GetTableName(typeof(ContentItemIAServices)), UpdateService.UpdateJob.ContentItemIAServices
                                                                                                                     },
                                                                                                                     {
                                                                                                                         TableInfoRetriever.GetTableName(typeof(ContentItemRelationships)), UpdateService.UpdateJob.ContentItemRelationships
                                                                                                                     },
                                                                                                                     {
                                                                                                                         TableInfoRetriever.GetTableName(typeof(ProductComment)), UpdateService.UpdateJob.ProductComments
                                                                                                                     },
                                                                                                                     {
                                                                                                                         TableInfoRetriever.GetTableName(typeof(CaseStudy)), UpdateService.UpdateJob.CaseStudy
                                                                                                                     },
                                                                                                                     {
                                                                                                                         TableInfoRetriever.GetTableName(typeof(Webinar)), UpdateService.UpdateJob.Webinar
                                                                                                                     },
                                                                                                                     {
                                                                                                                         TableInfoRetriever.GetTableName(typeof(PriceItem)), UpdateService.UpdateJob.PriceList
                                                                                                                     },
                                                                                                                     {
                                                                                                                         TableInfoRetriever.GetTableName(typeof(DashboardUrlTile)), UpdateService.UpdateJob.DashboardDynamicTiles
                                                                                                                     },
                                                                                                                     {
                                                                                                                         TableInfoRetriever.GetTableName(typeof(SvgIcon)), UpdateService.UpdateJob.SvgIcon
                                                                                                                     }
                                                                                                                 };
    }
}

/*
 * Runs a full-text search across three repositories that share one unit of work and assembles the
 * hits into FullTextSearchResult groups. Product-like content is grouped by content type,
 * documents are grouped by kind, and trainings optionally form one extra group. The groups are
 * added in that order, so the product-like groups come first in the result, then documents, then
 * trainings. loadInternals controls whether internal content and documents are included, and the
 * pinyin flag is passed to the content search and selects the pinyin document search.
 */
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.ContentItem;
using VelbeVik.Services.Document;
using VelbeVik.Services.Training;
using VelbeVik.Services.Utilities;
using DRAVEVIO.DRASALIN.CommunicationModel.Enum;
using DRAVEVIO.DRASALIN.Common.Enums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelbeVik.Services.Search
{
    using BusinessStream = DRAVEVIO.DRASALIN.Common.Enums.BusinessStream;

    /// <summary>
    /// Class FullTextSearchFacade.
    /// </summary>
    public class FullTextSearchFacade : IFullTextSearchFacade
    {
        private readonly IContentItemRepository _contentRepository;
        private readonly IDocumentItemRepository _documentRepository;
        private readonly TrainingItemRepository _trainingItemRepository;

        /// <summary>
        /// Initializes a new instance of the <see cref="FullTextSearchFacade"/> class.
        /// </summary>
        /// <param name="unitOfWork">The unit of work.</param>
        public FullTextSearchFacade(IUnitOfWork unitOfWork)
        {
            // All three repositories use the given unit of work. The facade neither creates nor
            // disposes it.
            _contentRepository = new ContentItemRepository(unitOfWork);
            _documentRepository = new DocumentItemRepository(unitOfWork);
            _trainingItemRepository = new TrainingItemRepository(unitOfWork);
        }

        /// <summary>
        /// Searches for content matching given text.
        /// </summary>
        /// <param name="textToSearch">Phrase to search.</param>
        /// <param name="loadInternals">Specifies if internal items should be loaded.</param>
        public FullTextSearchResult FindFullText(string textToSearch, bool loadInternals, BusinessStream businessStream, bool pinyinLanguage = false, bool loadTrainings = false)
        {
            var searchResult = new FullTextSearchResult();

            // The product-like groups are returned as a lazy query. They are evaluated when
            // AddGroups copies them in, which is still inside this call.
            var productLikeItems = FindProductLikeContent(textToSearch, loadInternals, pinyinLanguage, businessStream);
            var documents = FindDocuments(textToSearch, loadInternals, pinyinLanguage);

            searchResult.AddGroups(productLikeItems);
            searchResult.AddGroups(documents);

            if (loadTrainings)
            {
                // The training search receives only the text, without the internals, pinyin or
                // business-stream filters.
                var trainings = FindTrainings(textToSearch);    
                searchResult.AddGroup(trainings);
            }

            return searchResult;
        }

        private IEnumerable<FullTextSearchResultGroup> FindProductLikeContent(
            string textToSearch, 
            bool loadInternals,
            bool pinyinLanguage,
            BusinessStream businessStream)
        {
            var contentItems = _contentRepository.FindProductsFullText(textToSearch, loadInternals, pinyinLanguage);
            // A nonzero businessStream keeps only items with exactly that stream. Zero keeps only
            // items with no stream, meaning null or 0. For example, with stream 2 only items
            // tagged 2 remain; with 0, an item tagged 2 is dropped.
            return contentItems
                .Where(c => businessStream != 0 ? c.BusinessStream == (int)businessStream : c.BusinessStream == null || c.BusinessStream == 0)
                .GroupBy(x => x.Type)
                .OrderBy(x => x.Key.ToString())
                .Select(g => new FullTextSearchResultGroup
                {
                    Name = g.Key.ToString(),
                    Items = g
                        .Select(x => new FullTextSearchResultItem
                        {
                            Content = x,
                            ProductFamilyName = x.ParentName,
                        })
                        .ToList(),
                    IsProduct = g.Key == ContentType.Product,
                    TotalCount = g
                        .Select(x => new FullTextSearchResultItem
                        {
                            Content = x,
                            ProductFamilyName = x.ParentName,
                        })
                        .ToList().Count,
                    IsProductLike = true
                }).OrderByDescending(x => x.IsProduct);
        }

        private IEnumerable<FullTextSearchResultGroup> FindDocuments(string textToSearch, bool loadInternals, bool pinyinLanguage)
        {
            // Internal users see all documents; otherwise only public ones are returned.
            var documentAvailabilityType = loadInternals ? DocumentAvailabilityType.All : DocumentAvailabilityType.PublicOnly;

            var docSearch = pinyinLanguage
                ? _documentRepository.FindDocumentsFullTextPinyin(textToSearch, documentAvailabilityType)
                : _documentRepository.FindDocumentsFullText(textToSearch, documentAvailabilityType);

            // Document groups are sorted by kind. Within each group, documents in the user's
            // language come first, because true sorts before false in descending order. TotalCount
            // is the group's size.
            return docSearch
                .GroupBy(x => x.DocumentKind)
                .OrderBy(x => x.Key)
                .Select(g => new FullTextSearchResultGroup
                {
                    TotalCount = g.Select(x => new FullTextSearchResultItem {Document = x})
                        .OrderByDescending(x => x.Document.IsUserLanguage)
                        .ToList().Count,
                    Name = g.Key,
                    Items =  g.Select(x => new FullTextSearchResultItem {Document = x})
                        .OrderByDescending(x => x.Document.IsUserLanguage)
                        .ToList()
                });
        }

        /// <summary>
        /// The single group is named "Trainings". TotalCount is not set here and stays at its
        /// default of 0.
        /// </summary>
        public FullTextSearchResultGroup FindTrainings(string textToSearch)
        {
            var trainings = _trainingItemRepository.FindTrainingsFullText(textToSearch);
            return new FullTextSearchResultGroup
            {
                Name = "Trainings",
                Items = trainings.Select(t => new FullTextSearchResultItem
                {
                    Training = t
                }).ToList(),
                IsTraining = true,
            };
        }
    }
}

/*
 * Keeps one ad hoc event in local repository tables and refreshes it from a remote endpoint. The
 * readers take the first AhEventData row and build a DTO from it, and they return highlights and
 * products only while an event row exists. UpdateCurrentEventAsync sends the stored timestamp to
 * the server. Depending on the response status it does nothing, clears the tables and images, or
 * replaces everything with the new model, and in the last two cases it sends the AdHocEventChanged
 * message. Each repository is created for one operation and disposed by its using block, so no
 * connection is held between calls.
 */
using DRAVEVIO.DRASALIN.CommunicationModel.Model.AhEvents;
using VelbeVik.Services.Base.Repository;
using VelbeVik.Services.Download;
using VelbeVik.Services.Utilities.Messaging;
using VelbeVik.Services.Utilities.Url;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace VelbeVik.Services.AhEvents
{
    public class AhEventService : IAhEventService
    {
        /// <summary>
        /// Used only to probe the CDN test URL before each remote request.
        /// </summary>
        private readonly Update.Interfaces.IDownloadUpdateHelper _downloadUpdateHelper;
        private readonly IRepositoryFactory _repositoryFactory;
        private readonly IDownloadService _downloadService;
        /// <summary>
        /// Holds which CDN base is active; GetAhEventRemoteResponseAsync switches it before
        /// building the request URL.
        /// </summary>
        private readonly IUrlGenerator _urlGenerator;
        private readonly IMessenger _messenger;
        private readonly IAhEventImageService _imageService;

        public AhEventService(
            IRepositoryFactory repositoryFactory, 
            IDownloadService downloadService, 
            IUrlGenerator urlGenerator,
            IMessenger messenger,
            IAhEventImageService imageService,
            Update.Interfaces.IDownloadUpdateHelper downloadUpdateHelper)
        {
            _downloadUpdateHelper = downloadUpdateHelper;
            _repositoryFactory = repositoryFactory;
            _downloadService = downloadService;
            _urlGenerator = urlGenerator;
            _messenger = messenger;
            _imageService = imageService;
        }

        /// <summary>
        /// Synchronous row count; true as soon as one event row is stored, whatever the highlight
        /// and product tables hold.
        /// </summary>
        public bool CheckIfEventExists()
        {
            using (var repo = _repositoryFactory.Create<AhEventData>())
            {
                return repo.Count() > 0;
            }
        }

        public async Task<AhEventMeta> GetEventInfo()
        {
            using (var eventRepository = _repositoryFactory.Create<AhEventData>())
            {
                // Only the first row is read. Inserting always clears the tables first and writes
                // a single event row. Returns null through ?. when the table is empty.
                var eventData = (await eventRepository.GetAll()).FirstOrDefault();
                return eventData?.GetInfo();
            }
        }

        /// <summary>
        /// Same first-row pattern as GetEventInfo: null when no event is stored.
        /// </summary>
        public async Task<TabsTextsDto> GetTabsTexts()
        {
            using (var eventRepository = _repositoryFactory.Create<AhEventData>())
            {
                var eventData = (await eventRepository.GetAll()).FirstOrDefault();
                return eventData?.GetTabsTexts();
            }
        }

        public async Task<EventIntroDto> GetEventIntro()
        {
            using (var eventRepository = _repositoryFactory.Create<AhEventData>())
            {
                var eventData = (await eventRepository.GetAll()).FirstOrDefault();
                return eventData?.GetEventIntro();
            }
        }

        public async Task<OverviewDto> GetOverview()
        {
            using (var eventRepository = _repositoryFactory.Create<AhEventData>())
            {
                var eventData = (await eventRepository.GetAll()).FirstOrDefault();
                return eventData?.GetOverview();
            }
        }

        public async Task<ProductSectionDto> GetProductSection()
        {
            using (var eventRepository = _repositoryFactory.Create<AhEventData>())
            {
                var eventData = (await eventRepository.GetAll()).FirstOrDefault();
                return eventData?.GetProductSection();
            }
        }

        /// <summary>
        /// Categories are not filtered by EventId; this relies on the tables holding a single
        /// event. Returns an empty sequence when no event is stored or when there are no category
        /// rows.
        /// </summary>
        public async Task<IEnumerable<HighlightCategoryDto>> GetHighlights()
        {
            var eventInfo = await GetEventInfo();
            if (eventInfo == null)
            {
                return Enumerable.Empty<HighlightCategoryDto>();
            }

            IList<HighlightCategoryDto> categories;
            using (var highlightCategoryRepository = _repositoryFactory.Create<HighlightCategoryData>())
            {
                var categoriesData = await highlightCategoryRepository.GetAll();
                // Materialized so the DTOs can still be changed after the repository is disposed.
                categories = categoriesData
                    .Select(x => x.ToDto())
                    .ToList();
            }

            // The highlight table is read only when at least one category exists.
            if (categories.Any())
            {
                IEnumerable<HighlightDto> highlights;

                using (var highlightRepository = _repositoryFactory.Create<HighlightData>())
                {
                    var highlightsData = await highlightRepository.GetAll();
                    // ToList runs ToDto once for each highlight. Without it, each category's Where
                    // would project all rows again into new DTOs.
                    highlights = highlightsData.Select(x => x.ToDto()).ToList();
                }

                foreach (var highlightCategoryDto in categories)
                {
                    // Example: highlights of category A with Order 3, 1, 2 end up in the order 1,
                    // 2, 3. Highlights whose CategoryId matches no category are left out.
                    highlightCategoryDto.Highlights = highlights
                        .Where(x => x.CategoryId == highlightCategoryDto.Id)
                        .OrderBy(highlight => highlight.Order)
                        .ToList();
                }

                return categories;
            }

            return Enumerable.Empty<HighlightCategoryDto>();
        }

        /// <summary>
        /// Products are returned only while an event row exists, but they are not filtered by
        /// EventId.
        /// </summary>
        public async Task<IEnumerable<ProductDto>> GetProductsAsync()
        {
            var eventInfo = await GetEventInfo();
            if (eventInfo == null)
            {
                return Enumerable.Empty<ProductDto>();
            }

            using (var productRepository = _repositoryFactory.Create<ProductData>())
            {
                var productsData = await productRepository.GetAll();
                return productsData.Select(x => x.ToDto()).ToList();
            }
        }

        /// <summary>
        /// Images are removed first because their ids are read from the event and highlight rows
        /// that are cleared next. Reversing the order would leave the image files behind.
        /// </summary>
        public async Task RemoveCurrentEventAsync()
        {
            await RemoveCurrentEventImages();
            await ClearTable<ProductData>();
            await ClearTable<HighlightData>();
            await ClearTable<HighlightCategoryData>();
            await ClearTable<AhEventData>();
        }

        public async Task UpdateCurrentEventAsync()
        {
            // Null when nothing is stored, so the request is sent with a null timestamp.
            var currentEventInfo = await GetEventInfo();
            // Only TaskCanceledException is caught below and ignored. Any other exception from the
            // request or the database steps goes to the caller.
            try
            {
                var remoteResponse = await GetAhEventRemoteResponseAsync(currentEventInfo?.TimeStamp);
                // A null response or NoChange leaves the store untouched and sends no message.
                if (remoteResponse == null || remoteResponse.Status == AhEventResponseStatus.NoChange)
                {
                    return;
                }

                if (remoteResponse.Status == AhEventResponseStatus.NoEventsAvailable)
                {
                    // Removes and notifies only when an event is stored, so the message fires only
                    // on a real change.
                    if (currentEventInfo != null)
                    {
                        await RemoveCurrentEventAsync();
                        TriggerAhEventChanged();
                    }
                    return;
                }
                
                // Any other status replaces the stored event. The message below is sent after this
                // call even if InsertCurrentEventAsync returned early on a null model.
                await InsertCurrentEventAsync(remoteResponse.AhEvent);
                TriggerAhEventChanged();
            }
            catch (TaskCanceledException)
            {

            }
        }

        private void TriggerAhEventChanged()
        {
            _messenger.Send(MessageKeys.AdHocEventChanged);
        }

        private async Task<AhEventResponse> GetAhEventRemoteResponseAsync(long? currentEventTimeStamp)
        {
            var cdnTestUri = _urlGenerator.CdnTestUrl;
            // Probes with CancellationToken.None, so the probe itself cannot be cancelled from
            // here.
            bool isCloudFrontAvailable = await _downloadUpdateHelper.CheckIfUrlIsReachable(cdnTestUri, CancellationToken.None);
            
            if (!isCloudFrontAvailable)
            {
                // Test URL unreachable: switch to the fallback CDN.
                _urlGenerator.ActivateFallBackCdn();
            }
            else if (!_urlGenerator.BaseUrl.Equals(_urlGenerator.DirectServerUrl))
            {
                // Reachable, and the base URL is not the direct server URL: switch off the
                // fallback. When the base equals the direct server URL, the setting is left as it
                // is.
                _urlGenerator.DeactivateFallBackCdn();
            }

            // Built after the switch so that the chosen base is used; it carries the stored
            // timestamp or null.
            var url = _urlGenerator.GetAhEventUpdatingUrl(currentEventTimeStamp);
            
            return await _downloadService.GetAsync<AhEventResponse>(url, UrlType.Absolute, CancellationToken.None);
        }

        private async Task InsertCurrentEventAsync(AhEventModel model)
        {
            if (model == null)
            {
                return;
            }
            
            // Clears the old rows and images so the tables hold only this event.
            await RemoveCurrentEventAsync();

            // Rows are written in the order event, categories, highlights, products, and images
            // are downloaded last. If an earlier step throws, the later steps do not run.
            await InsertEvents(model);
            await InsertHighlightCategories(model);
            await InsertHighlights(model);
            await InsertProducts(model);
            await DownloadImages(model);
        }

        private async Task ClearTable<T>() where T : class, new()
        {
            using (var repository = _repositoryFactory.Create<T>())
            {
                await repository.ClearTable();
            }
        }

        private async Task InsertEvents(AhEventModel model)
        {
            var eventData = model.ToData();
            await Insert(eventData);
        }

        private async Task InsertHighlightCategories(AhEventModel model)
        {
            if (model.HighlightCategories == null)
            {
                return;
            }

            // Select is lazy and runs when InsertMany enumerates it. Each category gets model.Id
            // as its EventId.
            var highlightCategoriesData = model.HighlightCategories.Select(x => {
                var highlightCategoryData = x.ToData();
                highlightCategoryData.EventId = model.Id;
                return highlightCategoryData;
            });
            await InsertMany(highlightCategoriesData);
        }

        private async Task InsertHighlights(AhEventModel model)
        {
            if (model.HighlightCategories == null)
            {
                return;
            }

            // Flattens the highlights of every category and stamps each one with its owning
            // category's Id. Example: categories with 2 and 3 highlights give 5 rows.
            var highlights = model.HighlightCategories
                .SelectMany(x => x.Highlights, (x, h) =>
                {
                    var highlightData = h.ToData();
                    highlightData.CategoryId = x.Id;
                    return highlightData;
                })
                .ToList();
            await InsertMany(highlights);
        }

        /// <summary>
        /// Collects the event's own images plus one ImageInfo for each highlight, built from its
        /// ImageId and ImageUrl. Products add no images.
        /// </summary>
        private async Task DownloadImages(AhEventModel model)
        {
            var imagesInfos = new List<ImageInfo>();
            imagesInfos.AddRange(model.GetImagesInfos());
			// Null categories count as an empty list.
			imagesInfos.AddRange((model.HighlightCategories ?? Enumerable.Empty<HighlightCategoryModel>()).SelectMany(x => x.Highlights.Select(y => new ImageInfo(y.ImageId, y.ImageUrl))));
            await _imageService.DownloadImagesAsync(imagesInfos, CancellationToken.None);
        }

        private async Task RemoveCurrentEventImages()
        {
            var imagesIds = new List<string>();
            
            imagesIds.AddRange(await GetCurrentEventImagesIds());
            imagesIds.AddRange(await GetHighlightsImagesIds());

            await _imageService.RemoveImagesAsync(imagesIds, CancellationToken.None);
        }

        private async Task<IEnumerable<string>> GetCurrentEventImagesIds()
        {
            using (var eventRepository = _repositoryFactory.Create<AhEventData>())
            {
                var eventData = (await eventRepository.GetAll()).FirstOrDefault();
                // No stored event gives an empty sequence, not null.
                return eventData?.GetImagesIds() ?? Enumerable.Empty<string>();
            }
        }
		
        private async Task<IEnumerable<string>> GetHighlightsImagesIds()
        {
            using (var highlightRepository = _repositoryFactory.Create<HighlightData>())
            {
                var highlights = await highlightRepository.GetAll();
                // Materialized before the repository is disposed.
                return highlights.Select(x=>x.ImageId).ToList();
            }
        }

        private async Task InsertProducts(AhEventModel model)
        {
            if (model.PromotedProducts == null)
            {
                return;
            }

            // Lazy like the category projection. Each product gets model.Id as its EventId.
            var productsData = model.PromotedProducts.Select(x => {
                var productData = x.ToData();
                productData.EventId = model.Id;
                return productData;
            });
            await InsertMany(productsData);
        }

        /// <summary>
        /// Opens a repository for this single insert and disposes it afterwards.
        /// </summary>
        private async Task Insert<T>(T data) where T : class, new()
        {
            using (var repository = _repositoryFactory.Create<T>())
            {
                await repository.Insert(data);
            }
        }

        /// <summary>
        /// Inserts the whole sequence with one InsertAll call on a new repository, which enumerates
        /// any lazy projection.
        /// </summary>
        private async Task InsertMany<T>(IEnumerable<T> data) where T : class, new()
        {
            using (var repository = _repositoryFactory.Create<T>())
            {
                await repository.InsertAll(data);
            }
        }
    }
}

/*
 * Prepares one news item for display. OnNavigatedTo receives a NewsContentDto, copies its text
 * fields and resolves the cover image path. It then builds three lookup tables from image id to
 * width and height, for link images, extra images and video thumbnails. Sizes come from the
 * offline image size service. The size of the bundled video placeholder is calculated from its
 * resource stream when the service does not yet return it. Video links that have no stored size
 * are rewritten to point at that placeholder, so every video id has an entry in
 * NewsVideosImagesSizes.
 */
using DRAVEVIO.DRASALIN.Common.Helper;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using DRAVEVIO.DRASALIN.CommunicationModel.Model.News;
using VelbeVik.Base.GenericViewModel;
using VelbeVik.Services.FileSystem;
using VelbeVik.Services.Image;
using VelbeVik.Services.Tracking;
using Autofac;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Paragraph = DRAVEVIO.DRASALIN.CommunicationModel.Model.Paragraph;

namespace VelbeVik.SubViews.News
{
    public class NewsItemViewModel : ViewModelBase, INavigable
    {
        #region Fields

        private readonly IOfflineImagesService _offlineImagesService;
        private readonly IOfflineImagesSizesService _offlineImagesSizesService;
        private readonly ITrackingService _trackingService;
        #endregion

        #region Properties

        public string Title { get; set; }
        public string Headline { get; set; }
        public string Abstract { get; set; }
        public string ImageUrl { get; set; }
        public bool HideCoverImage { get; set; }
        public IEnumerable<Paragraph> Paragraphs { get; set; }
        public List<NewsImage> ExtraNewsImages { get; set; }

        public List<NewsVideo> VideoLinks { get; set; }
        public List<NewsLink> Links { get; set; }

        public Dictionary<string, ImageSize> ExtraNewsImagesSizes { get; set; }
        public Dictionary<string, ImageSize> NewsVideosImagesSizes { get; set; }
        public Dictionary<string, ImageSize> LinksImagesSizes { get; set; }

        #endregion

        /// <summary>
        /// The image services are looked up through Resolver, while the tracking service arrives
        /// through the constructor.
        /// </summary>
        public NewsItemViewModel(ITrackingService trackingService)
        {
            _offlineImagesService = Resolver.Resolve<IOfflineImagesService>();
            _offlineImagesSizesService = Resolver.Resolve<IOfflineImagesSizesService>();
            _trackingService = trackingService;
        }

        public override void OnViewAppearing()
        {
            base.OnViewAppearing();

            _trackingService.TrackEvent(EventsToTrack.NewsDetailsView.GetDescription());
        }

        public async Task OnNavigatedTo(object parameter)
        {
            // Any other parameter type leaves every property as it was.
            if (!(parameter is NewsContentDto newsItem))
            {
                return;
            }

            Title = newsItem.Title;
            Headline = newsItem.Headline;
            Paragraphs = newsItem.Paragraphs;
            ImageUrl = _offlineImagesService.GetImagePathFor(newsItem);
            // At most the first ten extra images are kept; a null ExtraImages leaves this null.
            ExtraNewsImages = newsItem.ExtraImages?.GetRange(0, Math.Min(10, newsItem.ExtraImages.Count));
            Links = newsItem.Links;
            VideoLinks = newsItem.VideoLinks;
            // The cover is hidden only when the item is a notification and AppConstants.InChina is
            // set.
            HideCoverImage = newsItem.IsNotification && AppConstants.InChina;
            Abstract = newsItem.Abstract;

            CalculateLinkImagesSizes(newsItem);
            CalculateExtraImagesSizes(newsItem);
            // Only the resource step is awaited; the link, extra-image and video tables are filled
            // synchronously around it.
            await CalculateResourceImagesSizes();
            CalculateVideoImagesSizes(newsItem);
        }

        private void CalculateLinkImagesSizes(NewsContentDto news)
        {
            var offlineImageIdsForNewsLinks = GetOfflineImageIdsForLinks(news);

            var allWithIds = _offlineImagesSizesService.GetAllWithIds(offlineImageIdsForNewsLinks);

            LinksImagesSizes = MapImageSizesCollectionToDictionary(allWithIds);
        }

        /// <summary>
        /// Maps each link's ImageId to its offline id in link order, keeping duplicates; a null
        /// Links list yields an empty array.
        /// </summary>
        private string[] GetOfflineImageIdsForLinks(NewsContentDto news)
        {
            var offlineImageIdsForNewsLinks = new List<string>();

            var linkConnectIds = news.Links?.Select(m => m.ImageId);

            if (linkConnectIds == null)
            {
                return offlineImageIdsForNewsLinks.ToArray();
            }

            foreach (var singleConnectLinkId in linkConnectIds)
            {
                var offlineId = _offlineImagesService.GetOfflineImageIdForNews(singleConnectLinkId);
                offlineImageIdsForNewsLinks.Add(offlineId);
            }

            return offlineImageIdsForNewsLinks.ToArray();
        }

        private void CalculateExtraImagesSizes(NewsContentDto news)
        {
            // A null ExtraImages list becomes an empty id array. Sizes are requested for all extra
            // images, not only the first ten kept in ExtraNewsImages.
            var extraImagesSizes = _offlineImagesSizesService.GetAllWithIds(news.ExtraImages?.Select(m => m.ImageId).ToArray() ?? new string[] { });
            ExtraNewsImagesSizes = MapImageSizesCollectionToDictionary(extraImagesSizes);
        }

        private async Task CalculateResourceImagesSizes()
        {
            var resourceNamesToCalculateSizesFor = new string[] { "VelbeVik.Resources.news_video_placeholder.jpg" };

            var fileSystem = Resolver.Resolve<IFileSystem>();
            // Sizes the service already returns for these names are not recalculated, so the
            // resource stream is opened only while no stored size exists.
            var alreadyCalculatedSizes = _offlineImagesSizesService.GetAllWithIds(resourceNamesToCalculateSizesFor).ToList();

            foreach (var singleResourceName in resourceNamesToCalculateSizesFor)
            {
                if (!alreadyCalculatedSizes.Any(m => m.ImageId == singleResourceName))
                {
                    // The embedded resource stream is tried first, then a resource file; the
                    // stream is disposed once the size has been stored.
                    using (Stream imageStream = fileSystem.GetResourceStream(singleResourceName, null) ?? fileSystem.GetResourceFile(singleResourceName))
                    {
                        await _offlineImagesSizesService.CalculateAndFillDatabaseWithSize(singleResourceName, imageStream);
                    }
                }
            }
        }

        private void CalculateVideoImagesSizes(NewsContentDto news)
        {
            // Video ids double as image ids for the thumbnail lookup; null VideoLinks gives an
            // empty query.
            var newsVideos = _offlineImagesSizesService.GetAllWithIds(news.VideoLinks?.Select(m => m.Id).ToArray() ?? new string[] { });
            var newsVideosWithPlaceholder = AddImagePlaceholderIfThumbnailDoesNotExist(newsVideos.ToList(), news.VideoLinks);

            NewsVideosImagesSizes = MapImageSizesCollectionToDictionary(newsVideosWithPlaceholder);
        }

        private IEnumerable<OfflineImageSize> AddImagePlaceholderIfThumbnailDoesNotExist(List<OfflineImageSize> videosImagesSizes, IEnumerable<NewsVideo> newsItemVideoLinks)
        {
            if (newsItemVideoLinks == null)
            {
                return videosImagesSizes;
            }

            var placeholderSizes = new List<OfflineImageSize>();

            foreach (var singleVideoLink in newsItemVideoLinks)
            {
                // For example, with videos A and B where only A has a stored size, one placeholder
                // size of 312 by 208 is added and B's id is renamed to the placeholder resource
                // name.
                if (!videosImagesSizes.Any(m => m.ImageId == singleVideoLink.Id))
                {
                    placeholderSizes.Add(new OfflineImageSize
                    {
                        ImageId = "VelbeVik.Resources.news_video_placeholder.jpg",
                        Height = 208,
                        Width = 312
                    });

                    // VideoLinks is the same list that is being iterated, since OnNavigatedTo
                    // assigned newsItem.VideoLinks to it; only an element's Id changes, not the
                    // list itself.
                    var elementToEdit = VideoLinks.First(m => m.Id == singleVideoLink.Id);
                    elementToEdit.Id = "VelbeVik.Resources.news_video_placeholder.jpg";
                }
            }

            // Several placeholders share one ImageId; MapImageSizesCollectionToDictionary keeps
            // just one of them.
            videosImagesSizes.AddRange(placeholderSizes);

            return videosImagesSizes;
        }

        private Dictionary<string, ImageSize> MapImageSizesCollectionToDictionary(IEnumerable<OfflineImageSize> sizes)
        {
            var resultDictionary = new Dictionary<string, ImageSize>();

            foreach (var singleOfflineImageSize in sizes)
            {
                // The first size for each ImageId wins and later duplicates are skipped, so Add
                // never throws on a repeated key.
                if (!resultDictionary.ContainsKey(singleOfflineImageSize.ImageId))
                {
                    resultDictionary.Add(singleOfflineImageSize.ImageId, new ImageSize(singleOfflineImageSize.Width, singleOfflineImageSize.Height));
                }
            }

            return resultDictionary;
        }
    }
}

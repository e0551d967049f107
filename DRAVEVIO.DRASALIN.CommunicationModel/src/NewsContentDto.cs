/*
 * Models news for transfer: NewsContentDto holds text, paragraphs, links, images and videos, and
 * NewsDownloadInfo lists news to fetch or drop. NewsVideo's constructor turns links without "http"
 * into https links and derives a lowercase Id through an injected INewsVideoHashProvider.
 */
using System.Collections.Generic;

namespace DRAVEVIO.DRASALIN.CommunicationModel
{
    public class NewsContentDto
    {
        public string NewsId { get; set; }
        public string Title { get; set; }
        public string Headline { get; set; }
        public string Abstract { get; set; }
        public List<Paragraph> Paragraphs { get; set; }
        public List<NewsLinkDto> Links { get; set; }
        public string ImageId { get; set; }
        public string ImageUrl { get; set; }
        public string ImageLocalPath { get; set; }

        public bool IsInternal { get; set; }
        public bool IsNew { get; set; }
        public System.DateTime PublicationDate { get; set; }
        public bool IsVideo { get; set; }
        public List<NewsVideo> VideoLinks { get; set; }
        public List<NewsImage> ExtraImages { get; set; }
        public string CategoryId { get; set; }
        public bool IsNotification { get; set; }
        public string ParentCategoryId { get; set; }

        /// <summary>
        /// This returns ParentCategoryId when it is set, otherwise CategoryId. For example,
        /// ParentCategoryId "a" with CategoryId "b" gives "a", while null with "b" gives "b". An
        /// empty ParentCategoryId is not null, so it is returned as is.
        /// </summary>
        public string NewsNotificationGroupCategoryId
        {
            get { return ParentCategoryId ?? CategoryId; }
        }

        public bool IsFromTheLastUpdate { get; set; }
        public string ETag { get; set; }
    }

    public class NewsDownloadInfo
    {
        public List<NewsDownloadItem> NewsToDownload { get; set; }
        public List<string> NewsToRemove { get; set; }
        public int DownloadSize { get; set; }
        public int? DataVersionId { get; set; }
    }

    public class NewsDownloadItem
    {
        public int SubVersionId { get; set; }
        public string NewsId { get; set; }
        public string ETag { get; set; }
        public int? CompressedNewsSize { get; set; }
    }

    public class NewsImage
    {
        public NewsImage()
        {
        }

        public NewsImage(string url, int positionAFterParagraphId, string imageId, bool isCarouselItem = false)
        {
            Url = url;
            PositionAfterParagraphId = positionAFterParagraphId;
            ImageId = imageId;
            IsCarouselItem = isCarouselItem;
        }

        public string Url { get; set; }
        public int PositionAfterParagraphId { get; set; }
        public string ImageId { get; set; }
        public bool IsCarouselItem { get; set; }
    }

    public class NewsVideo
    {
        public NewsVideo()
        {
        }

        public NewsVideo(string sourceLink, string thumbnailLink, INewsVideoHashProvider hashProvider)
        {
            if (!string.IsNullOrEmpty(sourceLink))
            {
                SourceLink = sourceLink.StartsWith("http") ? sourceLink : "https:" + sourceLink;
            }
            if (!string.IsNullOrEmpty(thumbnailLink))
            {
                ThumbnailLink = thumbnailLink.StartsWith("http") ? thumbnailLink : "https:" + thumbnailLink;
            }

            // If either link is missing, the Id is the empty string and no hash is computed, so
            // hashProvider is not touched in that case.
            if (string.IsNullOrEmpty(SourceLink) || string.IsNullOrEmpty(ThumbnailLink))
            {
                Id = string.Empty;
                return;
            }

            var enc = new System.Text.UTF8Encoding();
            // The hash covers the two normalized links joined together, so the same pair always
            // yields the same Id, lowercased whatever casing the provider returns.
            Id = hashProvider.GetMd5Hash(enc.GetBytes(SourceLink + ThumbnailLink)).ToLower();
        }
        public string Id { get; set; }
        public string SourceLink { get; set; }
        public string ThumbnailLink { get; set; }
    }
}

/*
 * Turns stored NewsItem records into NewsContentDto objects by combining their plain fields with
 * an XML body held in Content. Each item is parsed on its own: the single-item overload reads the
 * NewsContentDto root and hands each child section to a static parser. Any exception raised
 * anywhere during that parsing turns the item into null. The collection overload then discards the
 * nulls, so a malformed item is dropped rather than failing the whole batch.
 */
namespace VelbeVik.VmServices.News
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;
    using DRAVEVIO.DRASALIN.CommunicationModel.Interfaces;
    using DRAVEVIO.DRASALIN.CommunicationModel.Model;
    using DRAVEVIO.DRASALIN.CommunicationModel.Model.News;
    using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
    using VelbeVik.Services.News;

    /// <summary>Class for deserializing News data.</summary>
    public class NewsDeserializer
    {
        /// <summary>Deserializes collection of the news.</summary>
        /// <param name="news">Collection of <see cref="NewsItem"/>.</param>
        /// <returns>Instance of <see cref="IEnumerable{NewsContentDto}"/>.</returns>
        public IEnumerable<NewsContentDto> Deserialize(IEnumerable<NewsItem> news)
        {
            // Materialized with ToList so each item is deserialized once, even if the result is
            // enumerated repeatedly.
            return news.Select(this.Deserialize).Where(newsItemDto => newsItemDto != null).ToList();
        }

        /// <summary>Deserializes news item.</summary>
        /// <param name="news">Source <see cref="NewsItem"/>.</param>
        /// <returns>Instance of <see cref="NewsContentDto"/>.</returns>
        public NewsContentDto Deserialize(NewsItem news)
        {
            try
            {
                // XDocument.Element returns the root only if it is named NewsContentDto; a body
                // with any other root yields null instead of an exception.
                var root = XDocument.Parse(news.Content).Element("NewsContentDto");
                if (root == null)
                {
                    return null;
                }

                // Metadata comes from the record and section contents from the XML. An empty or
                // null CategoryId becomes "OTHER", and IsNew is true only for an unread item from
                // the last update, e.g. IsFromTheLastUpdate true with HasBeenRead false.
                return new NewsContentDto
                {
                    NewsId = news.NewsId,
                    Title = news.Title,
                    CategoryId = string.IsNullOrEmpty(news.CategoryId) ? "OTHER" : news.CategoryId,
                    Headline = news.Headline,
                    IsInternal = news.IsInternal,
                    PublicationDate = news.PublicationDate,
                    ImageId = root.Element("ImageId")?.Value,
                    ImageUrl = root.Element("ImageUrl")?.Value,
                    Links = ParseLinks(root.Element("Links")),
                    Paragraphs = ParseParagraphs(root.Element("Paragraphs")),
                    ExtraImages = ParseExtraImages(root.Element("ExtraImages")),
                    VideoLinks = ParseNewsVideos(root.Element("VideoLinks")),
                    IsNotification = news.IsNotification,
                    ParentCategoryId = news.ParentCategoryId,
                    IsFromTheLastUpdate = news.IsFromTheLastUpdate,
                    Abstract = news.Abstract,
                    IsNew = news.IsFromTheLastUpdate && !news.HasBeenRead,
                    ETag = news.ETag,
                };
            }
            catch (Exception)
            {
                // Catches every exception, including null Content, malformed XML and the int or
                // bool parse failures in ParseExtraImages, so callers only ever see null for a bad
                // item.
                return null;
            }
        }

        /// <summary>
        /// Each child element becomes one NewsVideo, and a missing SourceLink or ThumbnailLink is
        /// passed on as null. The hash provider is resolved once per call and shared by all videos
        /// of the item.
        /// </summary>
        private static List<NewsVideo> ParseNewsVideos(XElement element)
        {
            if (element == null)
            {
                return new List<NewsVideo>();
            }

            var resolver = Resolver.Resolve<INewsVideoHashProvider>();
            var list = new List<NewsVideo>();
            foreach (var item in element.Elements())
            {
                var sourceLink = item.Element("SourceLink")?.Value;
                var thumbnailLink = item.Element("ThumbnailLink")?.Value;
                var newsVideo = new NewsVideo(sourceLink, thumbnailLink, resolver);
                list.Add(newsVideo);
            }

            return list;
        }

        private static List<NewsLink> ParseLinks(XElement element)
        {
            if (element == null)
            {
                return new List<NewsLink>();
            }

            var links = new List<NewsLink>();
            foreach (var item in element.Elements())
            {
                // Links come in two shapes: a bare string element whose text serves as both Title
                // and Url, skipped when empty, or a structured element read field by field. A
                // string element that has children falls through to the structured branch.
                if (item.Name.LocalName == "string" && !item.HasElements)
                {
                    if (!string.IsNullOrEmpty(item.Value))
                    {
                        var link = new NewsLink()
                        {
                            Title = item.Value,
                            Url = item.Value,
                        };

                        links.Add(link);
                    }
                }
                else
                {
                    var link = new NewsLink()
                    {
                        Title = item.Element("Title")?.Value,
                        Url = item.Element("Url")?.Value,
                        Description = item.Element("Description")?.Value,
                        ImageThumbnailUrl = item.Element("ImageThumbnailUrl")?.Value,
                        ImageThumbnailId = item.Element("ImageThumbnailId")?.Value,
                        ImageTitle = item.Element("ImageTitle")?.Value,
                        ImageUrl = item.Element("ImageUrl")?.Value,
                        ImageId = item.Element("ImageId")?.Value,
                    };

                    links.Add(link);
                }
            }

            return links;
        }

        private static List<Paragraph> ParseParagraphs(XElement element)
        {
            if (element == null)
            {
                return new List<Paragraph>();
            }

            var paragraphs = new List<Paragraph>();
            foreach (var item in element.Elements())
            {
                var paragraph = new Paragraph()
                {
                    Title = item.Element("Title")?.Value,
                    Subtitle = item.Element("Subtitle")?.Value,
                    Content = ParseStringList(item.Element("Content")),
                };

                // Each paragraph's content lines are split further on newlines before the
                // paragraph is stored.
                FixParagraph(paragraph);
                paragraphs.Add(paragraph);
            }

            return paragraphs;
        }

        private static List<NewsImage> ParseExtraImages(XElement element)
        {
            if (element == null)
            {
                return new List<NewsImage>();
            }

            var newsImages = new List<NewsImage>();
            foreach (var item in element.Elements())
            {
                var url = item.Element("Url")?.Value;
                // An absent PositionAfterParagraphId defaults to 0 and an absent IsCarouselItem to
                // false. Present values must parse: "2" gives 2 and "true" gives true, while "1"
                // for the flag throws and drops the whole news item.
                var positionAfterParagraphIdString = item.Element("PositionAfterParagraphId")?.Value ?? 0.ToString();
                var positionAfterParagraphId = int.Parse(positionAfterParagraphIdString);
                var imageIdString = item.Element("ImageId")?.Value;
                var isCarouselString = item.Element("IsCarouselItem")?.Value ?? false.ToString();
                var newsImage = new NewsImage(
                    url,
                    positionAfterParagraphId,
                    imageIdString,
                    bool.Parse(isCarouselString));

                newsImages.Add(newsImage);
            }

            return newsImages;
        }

        /// <summary>
        /// Splits every content string on '\n' and drops empty pieces, so two lines separated by a
        /// blank line become two entries.
        /// </summary>
        private static void FixParagraph(Paragraph paragraph)
        {
            char[] newLine = { '\n' };
            paragraph.Content = paragraph.Content.SelectMany(con => con.Split(newLine, StringSplitOptions.RemoveEmptyEntries)).ToList();
        }

        /// <summary>
        /// Returns null rather than an empty list when the element is absent; FixParagraph then
        /// throws on that null, and the catch in Deserialize drops the item.
        /// </summary>
        private static List<string> ParseStringList(XElement element)
        {
            if (element == null)
            {
                return null;
            }

            return element.Elements().Select(url => url.Value).ToList();
        }
    }
}

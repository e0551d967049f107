/*
 * Maps event content between the SQLite row type AhEventData, the incoming event, highlight and
 * product model types, and the per-section DTOs the rest of the app reads. AhEventData holds one
 * event's texts, image ids and dates as a flat row. AhEventExtensions splits that row into tab,
 * intro, overview, product-section and meta objects, and builds the row from an AhEventModel.
 * Every mapper returns null for null input, except the two image helpers, which return an empty
 * sequence so callers can enumerate without a check. The image helpers feed the image service with
 * ids and URLs to download and ids to delete.
 */
using DRAVEVIO.DRASALIN.CommunicationModel.Model.AhEvents;
using Newtonsoft.Json;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelbeVik.Services.AhEvents
{
    /// <summary>
    /// One row per event in the AhEvent table, keyed by Id. The document list is excluded from
    /// column mapping and stored as JSON text instead.
    /// </summary>
    [Table("AhEvent")]
    public class AhEventData
    {
        [PrimaryKey]
        public Guid Id { get; set; }
        public long TimeStamp { get; set; }
        public DateTime CreatedAt { get; set; }

        /// <summary>
        /// Nullable, so an event without dates stores nulls. GetOverview passes them through as the
        /// overview start and end.
        /// </summary>
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }

        public string OverviewTabText { get; set; }
        public string HighlightsTabText { get; set; }
        public string ProductTabText { get; set; }

        public string EventTitle { get; set; }
        public string EventSubTitle { get; set; }
        public string EventText { get; set; }
        public string EventDocumentsTitle { get; set; }

        /// <summary>
        /// Not a column; its content reaches the database only through EventDocumentsToString.
        /// </summary>
        [Ignore]
        public IEnumerable<string> EventDocuments { get; set; }

        /// <summary>
        /// Column that persists EventDocuments as a JSON array; for example, ["a.pdf","b.pdf"]
        /// reads back as a two-item sequence.
        /// </summary>
        public string EventDocumentsToString
        {
            get
            {
                // A null EventDocuments is written as the JSON text null, which reads back as null
                // rather than as an empty sequence.
                return JsonConvert.SerializeObject(EventDocuments);
            }
            set
            {
                // Only a null column value becomes an empty sequence. Malformed JSON makes
                // DeserializeObject throw out of this setter, whether during a load or inside
                // ToData.
                EventDocuments = value != null ? JsonConvert.DeserializeObject<IEnumerable<string>>(value) : Enumerable.Empty<string>();
            }
        }

        /// <summary>
        /// This id, OverviewImageId and ProductSectionImageId are the three ids collected by
        /// GetImagesIds and paired with URLs in GetImagesInfos.
        /// </summary>
        public string EventImageId { get; set; }

        public string OverviewTitle { get; set; }
        public string OverviewSubtitle { get; set; }
        public string OverviewText { get; set; }
        public string OverviewBannerText { get; set; }
        public string OverviewImageId { get; set; }

        public string ProductSectionTitle { get; set; }
        public string ProductSectionText { get; set; }
        public string ProductSectionImageId { get; set; }
    }

    /// <summary>
    /// Apart from the JSON parse inside ToData, these mappers copy values unchanged, without
    /// trimming, validating or defaulting anything.
    /// </summary>
    public static class AhEventExtensions
    {
        /// <summary>
        /// Returns only the three tab captions; a null event yields null, so callers must check
        /// before reading.
        /// </summary>
        public static TabsTextsDto GetTabsTexts(this AhEventData ahEvent)
        {
            if (ahEvent == null)
            {
                return null;
            }
            return new TabsTextsDto
            {
                OverviewTabText = ahEvent.OverviewTabText,
                HighlightsTabText = ahEvent.HighlightsTabText,
                ProductTabText = ahEvent.ProductTabText
            };
        }

        public static EventIntroDto GetEventIntro(this AhEventData ahEvent)
        {
            if (ahEvent == null)
            {
                return null;
            }
            return new EventIntroDto
            {
                EventTitle = ahEvent.EventTitle,
                EventSubTitle = ahEvent.EventSubTitle,
                EventText = ahEvent.EventText,
                EventDocumentsTitle = ahEvent.EventDocumentsTitle,
                EventDocuments = ahEvent.EventDocuments,
                EventImageId = ahEvent.EventImageId
            };
        }

        public static OverviewDto GetOverview(this AhEventData ahEvent)
        {
            if (ahEvent == null)
            {
                return null;
            }
            // Start and end dates come from the row's StartDate and EndDate, so this is the only
            // section object carrying the event's schedule.
            return new OverviewDto
            {
                OverviewTitle = ahEvent.OverviewTitle,
                OverviewSubtitle = ahEvent.OverviewSubtitle,
                OverviewText = ahEvent.OverviewText,
                OverviewBannerText = ahEvent.OverviewBannerText,
                OverviewImageId = ahEvent.OverviewImageId,
                OverviewEventStartDateTime = ahEvent.StartDate,
                OverviewEventEndDateTime = ahEvent.EndDate
            };
        }

        public static AhEventMeta GetInfo(this AhEventData ahEvent)
        {
            if (ahEvent == null)
            {
                return null;
            }
            // Carries only the identity and time fields, none of the content.
            return new AhEventMeta
            {
                Id = ahEvent.Id,
                TimeStamp = ahEvent.TimeStamp,
                CreatedAt = ahEvent.CreatedAt
            };
        }

        public static ProductSectionDto GetProductSection(this AhEventData ahEvent)
        {
            if (ahEvent == null)
            {
                return null;
            }
            return new ProductSectionDto
            {
                ProductSectionTitle = ahEvent.ProductSectionTitle,
                ProductSectionText = ahEvent.ProductSectionText,
                ProductSectionImageId = ahEvent.ProductSectionImageId
            };
        }

        public static HighlightDto ToDto(this HighlightData highlight)
        {
            if (highlight == null)
            {
                return null;
            }
            return new HighlightDto
            {
                Title = highlight.Title,
                Text = highlight.Text,
                Url = highlight.Url,
                ImageId = highlight.ImageId,
                CategoryId = highlight.CategoryId,
                Order = highlight.Order
            };
        }

        /// <summary>
        /// Only Cid, Title and Text reach the DTO; ProductData's Id is not carried over.
        /// </summary>
        public static ProductDto ToDto(this ProductData product)
        {
            if (product == null)
            {
                return null;
            }
            return new ProductDto
            {
                Cid = product.Cid,
                Title = product.Title,
                Text = product.Text
            };
        }

        /// <summary>
        /// EventDocumentsToString receives the model's JSON text, so the row's setter parses it
        /// into EventDocuments while the object is built. The model's image URLs are not stored on
        /// the row and are exposed only through GetImagesInfos.
        /// </summary>
        public static AhEventData ToData(this AhEventModel model)
        {
            if (model == null)
            {
                return null;
            }
            return new AhEventData
            {
                Id = model.Id,
                TimeStamp = model.TimeStamp,
                CreatedAt = model.CreatedAt,

                OverviewTabText = model.OverviewTabText,
                HighlightsTabText = model.HighlightsTabText,
                ProductTabText = model.ProductTabText,

                EventTitle = model.EventTitle,
                EventSubTitle = model.EventSubTitle,
                EventText = model.EventText,
                EventDocumentsTitle = model.EventDocumentsTitle,
                EventDocumentsToString = model.EventDocumentsToString,
                EventImageId = model.EventImageId,

                OverviewTitle = model.OverviewTitle,
                OverviewSubtitle = model.OverviewSubtitle,
                OverviewText = model.OverviewText,
                OverviewBannerText = model.OverviewBannerText,
                OverviewImageId = model.OverviewImageId,

                ProductSectionTitle = model.ProductSectionTitle,
                ProductSectionText = model.ProductSectionText,
                ProductSectionImageId = model.ProductSectionImageId,

                StartDate = model.StartDate,
                EndDate = model.EndDate
            };
        }

        public static HighlightCategoryData ToData(this HighlightCategoryModel model)
        {
            if (model == null)
            {
                return null;
            }
            return new HighlightCategoryData
            {
                Id = model.Id,
                Title = model.Title,
                SubTitle = model.SubTitle
            };
        }

        public static HighlightCategoryDto ToDto(this HighlightCategoryData model)
        {
            if (model == null)
            {
                return null;
            }
            return new HighlightCategoryDto
            {
                Id = model.Id,
                Title = model.Title,
                SubTitle = model.SubTitle
            };
        }

        public static HighlightData ToData(this HighlightModel model)
        {
            if (model == null)
            {
                return null;
            }
            return new HighlightData
            {
                Id = model.Id,
                Title = model.Title,
                Text = model.Text,
                Url = model.Url,
                ImageId = model.ImageId,
                Order = model.Order
            };
        }

        public static ProductData ToData(this ProductModel model)
        {
            if (model == null)
            {
                return null;
            }
            return new ProductData
            {
                Id = model.Id,
                Cid = model.Cid,
                Title = model.Title
            };
        }

        /// <summary>
        /// Pairs each of the three image ids with its URL from the same model, in event, overview,
        /// product-section order. Entries may hold null or blank values; PrepareDownloadList in the
        /// image service filters these out.
        /// </summary>
        public static IEnumerable<ImageInfo> GetImagesInfos(this AhEventModel model)
        {
            if (model == null)
            {
                return Enumerable.Empty<ImageInfo>();
            }
            return new[]
            {
                new ImageInfo(model.EventImageId, model.EventImageUrl),
                new ImageInfo(model.OverviewImageId, model.OverviewImageUrl),
                new ImageInfo(model.ProductSectionImageId, model.ProductSectionImageUrl)
            };
        }

        /// <summary>
        /// Returns exactly three ids in the same order, nulls included. RemoveImagesAsync skips
        /// null or blank ids after trimming.
        /// </summary>
        public static IEnumerable<string> GetImagesIds(this AhEventData data)
        {
            if (data == null)
            {
                return Enumerable.Empty<string>();
            }
            return new[]
            {
                data.EventImageId,
                data.OverviewImageId,
                data.ProductSectionImageId
            };
        }
    }
}

/*
 * Client-facing event content carried by AhEventResponse: tab texts, titles and texts for the
 * event, overview and product section, optional dates, promoted products and highlight categories.
 * Each image appears as a separate id and url string, and nothing here keeps the two in step.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Model.AhEvents
{
    [ExcludeFromCodeCoverage]
    public class AhEventModel
    {
        public Guid Id { get; set; }

        public long TimeStamp { get; set; }

        public DateTime CreatedAt { get; set; }

        public string OverviewTabText { get; set; }

        public string HighlightsTabText { get; set; }

        public string ProductTabText { get; set; }

        public string EventTitle { get; set; }

        public string EventSubTitle { get; set; }

        public string EventText { get; set; }

        public string EventDocumentsTitle { get; set; }

        public string EventDocumentsToString { get; set; }

        public string EventImageId { get; set; }

        public string EventImageUrl { get; set; }

        public string OverviewTitle { get; set; }

        public string OverviewSubtitle { get; set; }

        public string OverviewText { get; set; }

        public string OverviewBannerText { get; set; }

        public string OverviewImageId { get; set; }

        public string OverviewImageUrl { get; set; }

        public string ProductSectionTitle { get; set; }

        public string ProductSectionText { get; set; }

        public string ProductSectionImageId { get; set; }

        public string ProductSectionImageUrl { get; set; }

        /// <summary>
        /// Nullable, so a missing date stays null instead of defaulting to DateTime.MinValue.
        /// </summary>
        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public IEnumerable<ProductModel> PromotedProducts { get; set; }

        /// <summary>
        /// Each category nests its own HighlightModel sequence, so the event holds a two-level tree
        /// of highlights.
        /// </summary>
        public IEnumerable<HighlightCategoryModel> HighlightCategories { get; set; }
    }
}

using System;
using System.Collections.Generic;

namespace DRAVEVIO.DRASALIN.CommunicationModel.AhEvents
{
    /// <summary>
    /// Event campaign content for all its pages.
    /// </summary>
    public class AhEventModel
    {
        public Guid Id { get; set; }
        /// <summary>
        /// Long timestamp kept separately from CreatedAt.
        /// </summary>
        public long TimeStamp { get; set; }
        public DateTime CreatedAt { get; set; }
        public string OverviewTabText { get; set; }
        public string HighlightsTabText { get; set; }
        public string ProductTabText { get; set; }

        // event page
        public string EventTitle { get; set; }
        public string EventSubTitle { get; set; }
        public string EventText { get; set; }
        public string EventDocumentsTitle { get; set; }
        public string EventDocumentsToString { get; set; }
        public string EventImageId { get; set; }
        public string EventImageUrl { get; set; }

        // overview page
        public string OverviewTitle { get; set; }
        public string OverviewSubtitle { get; set; }
        public string OverviewText { get; set; }
        public string OverviewBannerText { get; set; }
        public string OverviewImageId { get; set; }
        public string OverviewImageUrl { get; set; }

        // highlights categories
        public IEnumerable<HighlightCategoryModel> HighlightCategories { get; set; }

        // products section
        public string ProductSectionTitle { get; set; }
        public string ProductSectionText { get; set; }
        public string ProductSectionImageId { get; set; }
        public string ProductSectionImageUrl { get; set; }

        /// <summary>
        /// Date and time when event campaign start to show on the app
        /// </summary>
        public DateTime? StartDate { get; set; }

        /// <summary>
        /// Date and time when event campaign should stop to show on the app
        /// </summary>
        public DateTime? EndDate { get; set; }

        // promoted products
        public IEnumerable<ProductModel> PromotedProducts { get; set; }
    }
}

/*
 * Holds the comments for one product together with their summary ratings. AverageRatingDisplay
 * formats AverageRating with one decimal in the current culture, so 4.666 shows as 4.7.
 */
using System.Collections.Generic;

namespace VelbeVik.Services.ProductComments
{
    public class ProductCommentInfo
    {
        public string Link { get; set; }

        public double AverageRating { get; set; }

        public string AverageRatingDisplay => string.Format("{0:F1}", AverageRating);

        public string AverageRatingFunctionality { get; set; }

        public string AverageRatingInstallation { get; set; }

        public string AverageRatingPrice { get; set; }

        public int CommentsCount { get; set; }

        public IEnumerable<ProductComment> ProductComments { get; set; }
    }
}

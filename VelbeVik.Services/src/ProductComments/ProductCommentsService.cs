/*
 * Builds a ProductCommentInfo for one product from its stored comments. Get loads the comments
 * through a short-lived unit of work and repository, then fills in the count, the first comment's
 * link and four averages. The overall average is a number taken over every comment. Each of the
 * three detail averages covers only the comments that carry that rating and is returned as text
 * with one decimal, or as a dash when no comment has it.
 */
using System.Collections.Generic;
using System.Linq;
using VelbeVik.Services.Base.UnitOfWork;

namespace VelbeVik.Services.ProductComments
{
    public class ProductCommentsService : IProductCommentsService
    {
        private readonly IUnitOfWorkFactory _unitOfWorkFactory;

        public ProductCommentsService(IUnitOfWorkFactory unitOfWorkFactory)
        {
            _unitOfWorkFactory = unitOfWorkFactory;
        }

        /// <summary>
        /// Returns null rather than an empty info when the product has no comments. This early
        /// return also keeps AverageRating from dividing by zero.
        /// </summary>
        public ProductCommentInfo Get(string productId)
        {
            var result = new ProductCommentInfo();
            var comments = GetProductComments(productId);

            if (comments.Any() == false)
            {
                return null;
            }

            // The link is taken from the first comment in query order; the links of the other
            // comments are not compared.
            result.Link = comments.First().Link;
            result.CommentsCount = comments.Count;
            result.ProductComments = comments;
            result.AverageRating = AverageRating(comments);
            result.AverageRatingFunctionality = AverageRatingFunctionality(comments);
            result.AverageRatingInstallation = AverageRatingInstallation(comments);
            result.AverageRatingPrice = AverageRatingPrice(comments);

            return result;
        }

        private List<ProductComment> GetProductComments(string productId)
        {
            using (var uow = _unitOfWorkFactory.Create())
            {
                var repository = new ProductCommentsRepository(uow);

                return repository.GetAll(productId);
            }
        }

        /// <summary>
        /// Ratings are summed as integers and then divided as a double. For example, ratings 4, 5
        /// and 5 give 14 / 3 = 4.666….
        /// </summary>
        private static double AverageRating(IReadOnlyCollection<ProductComment> comments)
        {
            var rating = comments.Aggregate(0, (current, comment) => current + comment.Rating);

            var commentsCount = comments.Count();

            return (double)rating / commentsCount;
        }

        private static string AverageRatingFunctionality(IEnumerable<ProductComment> comments)
        {
            // Comments without a functionality rating are left out of both the sum and the count.
            // For example, values 3, null and 4 give 7 / 2 = 3.5, returned as 3.5.
            var commentsWithRatingFunctionality = comments.Where(x => x.RatingFunctionality.HasValue).ToList();

            if (commentsWithRatingFunctionality.Any() == false)
            {
                return "-";
            }

            var ratingFunctionality = commentsWithRatingFunctionality.Aggregate(0, (current, comment) => current + comment.RatingFunctionality.Value);
            var commentsCount = commentsWithRatingFunctionality.Count();

            return CalculateAverage(ratingFunctionality, commentsCount);
        }

        private static string AverageRatingInstallation(IEnumerable<ProductComment> comments)
        {
            // Uses the same filtering and dash fallback as the functionality average, applied to
            // RatingInstallation.
            var commentsWithRatingInstallation = comments.Where(x => x.RatingInstallation.HasValue).ToList();

            if (commentsWithRatingInstallation.Any() == false)
            {
                return "-";
            }

            var ratingInstallation = commentsWithRatingInstallation.Aggregate(0, (current, comment) => current + comment.RatingInstallation.Value);
            var commentsCount = commentsWithRatingInstallation.Count();

            return CalculateAverage(ratingInstallation, commentsCount);
        }

        private static string AverageRatingPrice(IEnumerable<ProductComment> comments)
        {
            // Uses the same filtering and dash fallback, applied to RatingPrice.
            var commentsWithRatingPrice = comments.Where(x => x.RatingPrice.HasValue).ToList();

            if (commentsWithRatingPrice.Any() == false)
            {
                return "-";
            }

            var ratingPrice = commentsWithRatingPrice.Aggregate(0, (current, comment) => current + comment.RatingPrice.Value);
            var commentsCount = commentsWithRatingPrice.Count();

            return CalculateAverage(ratingPrice, commentsCount);
        }

        /// <summary>
        /// Callers pass a count above zero only after checking that their list is not empty. F1
        /// rounds to one decimal in the current culture, so the decimal separator may be a comma.
        /// </summary>
        private static string CalculateAverage(int sum, int count)
        {
            var result = (double)sum / count;

            return string.Format("{0:F1}", result);
        }
    }
}

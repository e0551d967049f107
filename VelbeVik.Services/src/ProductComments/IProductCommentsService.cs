/*
 * Returns the ProductCommentInfo for a product id, synchronously.
 */
namespace VelbeVik.Services.ProductComments
{
    public interface IProductCommentsService
    {
        ProductCommentInfo Get(string productId);
    }
}

using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace VelbeVik.Services.Pis
{
    /// <summary>
    /// Sub-product image storage, with images keyed by image id.
    /// </summary>
    public interface ISubProductImageService
    {
        /// <summary>
        /// Returns a path built from the image id.
        /// </summary>
        string GetImagePath(string imageId);

        /// <summary>
        /// Helper function used for storing the image of a specific subproduct.
        /// </summary>
        /// <param name="subproduct">Specific subproduct.</param>
        /// <param name="ctx">Cancellation Token.</param>
        Task<string> StoreImage(SubProduct subproduct, CancellationToken ctx = default);

        /// <summary>
        /// Returns the image as a stream.
        /// </summary>
        Task<Stream> GetImageAsync(SubProduct subProduct, CancellationToken ctx = default);

        /// <summary>
        /// Removes the stored image for the given id.
        /// </summary>
        void DeleteImage(string imageId);

    }
}

/*
 * Reads an image's pixel size asynchronously, from either a file path or a stream.
 */
namespace VelbeVik.Services.Image
{
    using System.IO;
    using System.Threading.Tasks;

    public interface IImageService
    {
        Task<ImageSize> GetPixelSize(string imagePath);

        Task<ImageSize> GetPixelSize(Stream imageStream);
    }
}

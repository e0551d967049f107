using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using VelbeVik.Services.Download;
using VelbeVik.Services.FileSystem;
using VelbeVik.Services.Utilities.Url;

namespace VelbeVik.Services.Pis
{
    /// <summary>
    /// Sub-product images, stored as "&lt;sub-product id&gt;.png" in the sub-product images folder.
    /// The address of an image is the ImageUrl that the server's sub-product record carries.
    /// </summary>
    public class SubProductImageService : ISubProductImageService
    {
        private readonly IPathManager _pathManager;
        private readonly IDownloadService _downloadService;
        private readonly IUrlGenerator _urlGenerator;

        public SubProductImageService(IPathManager pathManager, IDownloadService downloadService, IUrlGenerator urlGenerator)
        {
            _pathManager = pathManager;
            _downloadService = downloadService;
            _urlGenerator = urlGenerator;
        }

        public string GetImagePath(string imageId)
        {
            return Path.Combine(_pathManager.GetSubProductImagesPath(), imageId + ".png");
        }

        /// <summary>
        /// Returns the image id (the sub-product's id), or null when the server has no image for it.
        /// </summary>
        public async Task<string> StoreImage(SubProduct subproduct, CancellationToken ctx = default)
        {
            var record = JObject.Parse(await _downloadService.GetRawAsync(_urlGenerator.GetSubProductSingleRelativeUrl(subproduct.Id), null, UrlType.Relative, ctx));
            var imageUrl = (string)record["ImageUrl"];
            if (string.IsNullOrEmpty(imageUrl))
            {
                return null;
            }
            var bytes = await _downloadService.GetAsByteArrayAsync(imageUrl, UrlType.Absolute, ctx);
            var path = GetImagePath(subproduct.Id);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, bytes);
            return subproduct.Id;
        }

        /// <summary>
        /// The stored image, fetched and stored first when there is none yet.
        /// </summary>
        public async Task<Stream> GetImageAsync(SubProduct subProduct, CancellationToken ctx = default)
        {
            var imageId = subProduct.HasLocalImage && File.Exists(GetImagePath(subProduct.LocalImageId))
                ? subProduct.LocalImageId
                : await StoreImage(subProduct, ctx);
            return imageId == null ? null : File.OpenRead(GetImagePath(imageId));
        }

        public void DeleteImage(string imageId)
        {
            File.Delete(GetImagePath(imageId));
        }
    }
}

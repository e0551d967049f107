using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace VelbeVik.Utilities.Image
{
    /// <summary>
    /// Linear list keyed by name; each lookup and cleanup scans the whole list.
    /// </summary>
    public class ImageCache
    {
        readonly IList<CachedImage> _cache;

        public ImageCache()
        {
            _cache = new List<CachedImage>();
        }

        /// <summary>
        /// Given the parameter a image name, checks if an
        /// image with this name is present in the cache.
        /// Creates an image source instance for a valid name argument
        /// </summary>
        /// <param name="imageName">Image name</param>
        /// <returns>The associated Forms ImageSource</returns>
        public ImageSource GetImageSource(string imageName)
        {
            // Null or empty names yield a fresh empty FileImageSource that is not cached.
            ImageSource imageSource = new FileImageSource();
            if (!string.IsNullOrEmpty(imageName))
            {
                var cachedImage = _cache.FirstOrDefault(img => img.ImageName == imageName);
                if (cachedImage == null)
                {
                    imageSource = ConnectUtils.CreateImageSource(imageName);
                    cachedImage = new CachedImage(imageName, imageSource);
                    _cache.Add(cachedImage);
                }
                else
                {
                    // check if the image source is alive on otherwise recreate it
                    if (!cachedImage.ImageSource.TryGetTarget(out imageSource))
                    {
                        // The dead entry is replaced so the name maps to exactly one entry.
                        _cache.Remove(cachedImage);
                        imageSource = ConnectUtils.CreateImageSource(imageName);
                        cachedImage = new CachedImage(imageName, imageSource);
                        _cache.Add(cachedImage);
                    }
                }
            }

            // Runs on every lookup to drop entries whose images were collected.
            Cleanup();

            return imageSource;
        }

        private void Cleanup()
        {
            // Iterates a copy because entries are removed during the loop.
            foreach (var cachedImage in _cache.ToList())
            {
                if (!cachedImage.ImageSource.TryGetTarget(out var weakRefImageSource))
                {
                    _cache.Remove(cachedImage);
                }
            }
        }
    }
}

/*
 * Exposes one shared ImageCache through a static method, so every caller in the process uses the
 * same name-to-image cache.
 */
using Xamarin.Forms;

namespace VelbeVik.Utilities.Image
{
    public static class ImageSourceFactory
    {
        private static readonly ImageCache Cache;

        static ImageSourceFactory()
        {
            Cache = new ImageCache();
        }

        public static ImageSource GetImageSource(string fileName)
        {
            return Cache.GetImageSource(fileName);
        }
    }
}

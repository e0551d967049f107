using System;
using NGraphics.Interfaces;

namespace VelbeVik.Utilities.Image
{
    /// <summary>
    /// Contains extension methods and handling for <see cref="IImage"/>.
    /// </summary>
    public static class IImageExtensions
    {
        /// <summary>
        /// Function used to convert from <see cref="IImage"/> to <see cref="ICacheableImage"/>
        /// </summary>
        private static Func<IImage, IImage> _conversionFunc = image => image;

        /// <summary>
        /// Replaces the converter used by AsCacheable. Until this is called, images pass through
        /// unchanged.
        /// </summary>
        public static void _initialize(Func<IImage, IImage> conversionFunc)
        {
            _conversionFunc = conversionFunc;
        }

        /// <summary>
        /// Converts <see cref="IImage"/> to <see cref="ICacheableImage"/>.
        /// </summary>
        /// <param name="image">The source <see cref="IImage"/></param>
        /// <returns><see cref="ICacheableImage"/> generated for the provided image.</returns>
        public static IImage AsCacheable(this IImage image)
        {
            // The result depends on the converter registered through _initialize, if one was
            // registered.
            return _conversionFunc(image);
        }
    }
}

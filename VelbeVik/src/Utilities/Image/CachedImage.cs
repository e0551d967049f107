using System;
using Xamarin.Forms;

namespace VelbeVik.Utilities.Image
{
    /// <summary>
    /// This class encapsulates a weak reference
    /// to the Forms ImageSource type. The weakl reference idea
    /// is to release allocated memory when this image
    /// is not used anymore.
    /// </summary>
    public class CachedImage
    {
        /// <summary>
        /// The name is the cache lookup key.
        /// </summary>
        public string ImageName { get; }
        public WeakReference<ImageSource> ImageSource { get; }

        public CachedImage(string imageName, ImageSource imageSource)
        {
            ImageName = imageName;
            // Only a weak reference is held, so a cache entry never keeps an image alive.
            ImageSource = new WeakReference<ImageSource>(imageSource);
        }
    }
}

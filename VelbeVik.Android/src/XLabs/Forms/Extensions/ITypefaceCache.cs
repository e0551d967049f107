using Android.Graphics;

namespace XLabs.Forms.Extensions
{
    /// <summary>
    /// Contract for a keyed store of Android typefaces, so a font can be looked up by key after it
    /// has been stored.
    /// </summary>
    public interface ITypefaceCache
    {
        /// <summary>
        /// Caches the typeface.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="typeface">The typeface.</param>
        void StoreTypeface(string key, Typeface typeface);

        /// <summary>
        /// Removes the cached typeface.
        /// </summary>
        /// <param name="key">The key.</param>
        void RemoveTypeface(string key);

        /// <summary>
        /// Gets the cached typeface.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns>The cached typeface.</returns>
        Typeface RetrieveTypeface(string key);
    }
}

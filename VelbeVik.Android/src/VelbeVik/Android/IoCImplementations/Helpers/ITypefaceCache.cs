using Android.Graphics;

namespace VelbeVik.Android.IoCImplementations.Helpers
{
    /// <summary>
    /// A simple cache for managing Typeface objects.
    /// This is to try and streamline Renderer performance for Android, by caching
    /// the Typeface objects that are slow to consistently retrieve.
    /// </summary>
    public interface ITypefaceCache
    {
        /// <summary>
        /// Store a typeface with a specific key.
        /// </summary>
        /// <param name="key">Key.</param>
        void StoreTypeface(string key, Typeface typeface);

        /// <summary>
        /// Remove a typeface associated with the specified key.
        /// </summary>
        /// <param name="key">Key.</param>
        void RemoveTypeface(string key);

        /// <summary>
        /// Retrieves a typeface asociated with the specified key, or null if not present.
        /// </summary>
        /// <returns>The typeface.</returns>
        /// <param name="key">Key.</param>
        Typeface RetrieveTypeface(string key);
    }
}

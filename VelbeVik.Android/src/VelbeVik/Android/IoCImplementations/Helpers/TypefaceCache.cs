using Android.Graphics;

namespace VelbeVik.Android.IoCImplementations.Helpers
{
    /// <summary>
    /// Caches and centrally manages the use of Android <see cref="Typeface"/> objects.
    /// You're generally advised to preload any typefaces ahead of use to keep renderer
    /// performance at a high level. For more information, Google 'Android Typeface use'.
    /// </summary>
    public static class TypefaceCache
    {
        private static ITypefaceCache sharedCache;

        /// <summary>
        /// Gets or sets the cache shared by the Android renderers.
        /// </summary>
        public static ITypefaceCache SharedCache
        {
            // Created lazily on first read, so assigning null makes the next read build a fresh
            // default cache.
            get
            {
                if (sharedCache == null)
                {
                    sharedCache = new DefaultTypefaceCache();
                }

                return sharedCache;
            }

            set
            {
                // if there's already a shared cache assigned then purge it in case
                // there were any typefaces held locked in memory
                if (sharedCache != null && sharedCache.GetType() == typeof(DefaultTypefaceCache))
                {
                    ((DefaultTypefaceCache)sharedCache).PurgeCache();
                }

                sharedCache = value;
            }
        }
    }
}

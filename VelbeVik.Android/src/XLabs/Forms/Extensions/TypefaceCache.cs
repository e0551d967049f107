namespace XLabs.Forms.Extensions
{
    public static class TypefaceCache
    {
        private static ITypefaceCache sharedCache;

        /// <summary>
        /// Gets or sets a shared cache to store previously loaded typefaces so that multiple
        /// text controls can share without having to all load the typefaces at runtime.
        /// </summary>
        /// <value>The shared cache.</value>
        public static ITypefaceCache SharedCache
        {
            get
            {
                // The getter never returns null. A null set through the setter is replaced by a
                // new default cache on the next read.
                if (sharedCache == null)
                {
                    sharedCache = new DefaultTypefaceCache();
                }

                return sharedCache;
            }
            set
            {
                // Only an exact DefaultTypefaceCache is purged before replacement. Subclasses and
                // custom caches are swapped without purging.
                if (sharedCache != null && sharedCache.GetType() == typeof(DefaultTypefaceCache))
                {
                    ((DefaultTypefaceCache)sharedCache).PurgeCache();
                }

                sharedCache = value;
            }
        }
    }
}

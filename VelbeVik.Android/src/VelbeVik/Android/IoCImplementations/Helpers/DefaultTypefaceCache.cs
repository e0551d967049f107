using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using VelbeVik.Services.Logging;
using Android.Graphics;

namespace VelbeVik.Android.IoCImplementations.Helpers
{
    using System.Collections.Concurrent;

    /// <summary>
    /// Built-in <see cref="ITypefaceCache"/> for upstream Xamarin.Forms.
    /// </summary>
    public class DefaultTypefaceCache : ITypefaceCache
    {
        private readonly ConcurrentDictionary<string, Typeface> cache;
        private readonly ILogService _logService;
        public DefaultTypefaceCache()
        {
            this.cache = new ConcurrentDictionary<string, Typeface>();
            this._logService = Resolver.Resolve<ILogService>();
        }

        /// <summary>
        /// Store the specified typeface using the specified key.
        /// </summary>
        /// <param name="key">Key.</param>
        /// <param name="typeface">Typeface.</param>
        public void StoreTypeface(string key, Typeface typeface)
        {
            // Null typefaces are never stored; a null key is rejected by the dictionary with an
            // exception.
            if (typeface == null)
            {
                return;
            }

            // TryAdd keeps the first typeface for a key; later stores with the same key are
            // dropped, though still logged.
            this.cache.TryAdd(key, typeface);
            this._logService.LogToFile(new System.Diagnostics.StackFrame().GetMethod().Name + ": " + key);
        }

        /// <summary>
        /// Removes the typeface held with the specified key
        /// </summary>
        /// <param name="key">Key.</param>
        public void RemoveTypeface(string key)
        {
            // Null keys are ignored rather than passed to the dictionary, which would throw.
            if (key == null)
            {
                return;
            }

            if (this.cache.ContainsKey(key))
            {
                this.cache.TryRemove(key, out Typeface _);
            }
        }

        /// <summary>
        /// Retrieve a Typeface using the specified key. Returns null
        /// if there is no Typeface with that key.
        /// </summary>
        /// <returns>The typeface.</returns>
        /// <param name="key">Key.</param>
        public Typeface RetrieveTypeface(string key)
        {
            // Same null guard as RemoveTypeface; an absent key also yields null.
            if (key == null)
            {
                return null;
            }

            if (this.cache.ContainsKey(key))
            {
                return this.cache[key];
            }

            return null;
        }

        /// <summary>
        /// Empties the cache of typefaces being held in memory. Call this function
        /// if you're worried about memory consumption. However, be warned that any
        /// subsequent renderer operations will have to pay a re-prepare cost.
        /// </summary>
        public void PurgeCache()
        {
            // Also run by TypefaceCache.SharedCache when this instance is replaced.
            this.cache.Clear();
        }
    }
}

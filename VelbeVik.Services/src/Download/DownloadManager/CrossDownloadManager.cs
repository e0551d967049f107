/*
 * Gives access to one process-wide IDownloadManager, resolved through Resolver the first time
 * Current is read.
 */
using System;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;

namespace VelbeVik.Services.Download.DownloadManager
{
    /// <summary>
    /// Cross platform download manager implementation.
    /// </summary>
    public class CrossDownloadManager
    {
        /// <summary>
        /// Lazy runs the resolver once and caches its result, null included, so with no
        /// registration every read of Current throws.
        /// </summary>
        static readonly Lazy<IDownloadManager> Implementation = new Lazy<IDownloadManager>(CreateDownloadManager);

        /// <summary>
        /// Gets a current instance of IDownloadManager.
        /// </summary>
        public static IDownloadManager Current
        {
            get
            {
                var ret = Implementation.Value;
                if (ret == null)
                {
                    throw NotImplementedInReferenceAssembly();
                }
                return ret;
            }
        }

        private static IDownloadManager CreateDownloadManager()
        {
            return Resolver.Resolve<IDownloadManager>();
        }

        /// <summary>
        /// Returns the exception instead of throwing it, so the caller writes the throw and the
        /// stack trace points at the caller.
        /// </summary>
        internal static Exception NotImplementedInReferenceAssembly()
        {
            return new NotImplementedException("This functionality is not implemented in the portable version of this assembly. You should reference the NuGet package from your main application project in order to reference the platform-specific implementation.");
        }

    }
}

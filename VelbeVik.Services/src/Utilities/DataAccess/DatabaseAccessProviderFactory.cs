using System.Threading;
using System.Threading.Tasks;

namespace VelbeVik.Services.Utilities.DataAccess
{
    public class DatabaseAccessProviderFactory : IDatabaseAccessProviderFactory, IAccessProvider
    {
        /// <summary>
        /// Semafore used in order to restrict parallel database access.
        /// Any access to be done should use "ClaimAccess" for aquiring the lock
        /// </summary>
        private static readonly SemaphoreSlim MainDbSemaphore = new SemaphoreSlim(1, 1);

        /// <summary>
        /// This is separate from the main semaphore, so work on the update copy does not block
        /// access to the main database.
        /// </summary>
        private static readonly SemaphoreSlim UpdateCopySemaphore = new SemaphoreSlim(1, 1);
        private SemaphoreSlim _semaphore;

        public DatabaseAccessProviderFactory()
        {
            _semaphore = MainDbSemaphore;
        }

        /// <summary>
        /// This returns a separate provider for the update copy; this instance keeps using
        /// the main database semaphore.
        /// </summary>
        public IAccessProvider ForUpdateCopy()
        {
            return new DatabaseAccessProviderFactory { _semaphore = UpdateCopySemaphore };
        }

        /// <summary>
        /// The semaphore is copied before waiting so the lock releases the same semaphore that it
        /// acquired.
        /// </summary>
        public async Task<IAccessLock> ClaimAccess()
        {
            var semaphore = _semaphore;
            await semaphore.WaitAsync();
            return new WriteAccessLock(semaphore);
        }
    }
}

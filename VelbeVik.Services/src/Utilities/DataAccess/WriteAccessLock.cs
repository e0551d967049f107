/*
 * Wraps an already-acquired SemaphoreSlim so it is released only once. The first Release frees the
 * semaphore, and any later Release call does nothing.
 */
using System.Threading;

namespace VelbeVik.Services.Utilities.DataAccess
{
    public class WriteAccessLock : IAccessLock
    {
        private readonly SemaphoreSlim _semaphore;
        private bool _isCompleted;

        public WriteAccessLock(SemaphoreSlim semaphore)
        {
            _semaphore = semaphore;
        }

        public void Release()
        {
            if (_isCompleted)
            {
                return;
            }

            _isCompleted = true;
            _semaphore.Release();
        }
    }
}

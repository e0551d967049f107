/*
 * Creates UnitOfWork instances, tracks the live ones, and can pause creation while the connection
 * pool is reset. Each unit is added to _units when created and removed through Delete when it is
 * disposed. The reset event is signalled only while the list is empty. Disable takes the creation
 * semaphore and holds it until Enable releases it, so Create blocks in between; it then waits for
 * every unit to be disposed before calling ResetPool. Backup units use their own semaphore, so
 * Disable never blocks them.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DRAVEVIO.DRASALIN.Common.Gateways;
using DRAVEVIO.DRASALIN.Common.Utilities.ErrorTracing;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using VelbeVik.Services.Utilities.DataAccess;

namespace VelbeVik.Services.Base.UnitOfWork
{
    public class UnitOfWorkFactory : IUnitOfWorkFactory
    {
        private readonly Collection<UnitOfWork> _units = new Collection<UnitOfWork>();

        private bool _enabled = true;
        private readonly object _locker = new object();

        private readonly ISQLiteConnectionFactory _sqLiteConnectionFactory;


        public UnitOfWorkFactory()
        {
            _sqLiteConnectionFactory = Resolver.Resolve<ISQLiteConnectionFactory>();
            // Both semaphores allow one holder at a time. The event starts signalled because no
            // units exist yet.
            _creationDisabledSemaphore = new SemaphoreSlim(1, 1);
            _creationBackupDisabledSemaphore = new SemaphoreSlim(1, 1);
            _canBeDisabledResetEvent = new ManualResetEvent(true);
        }

        private readonly SemaphoreSlim _creationDisabledSemaphore;
        private readonly SemaphoreSlim _creationBackupDisabledSemaphore;

        private readonly ManualResetEvent _canBeDisabledResetEvent;
        
        /// <summary>
        /// Counted in seconds through TimeSpan.FromSeconds, so Disable waits up to 200 seconds for
        /// live units.
        /// </summary>
        private const int DisableTimeout = 200;

        public IUnitOfWork Create()
        {
            _creationDisabledSemaphore.Wait();
            
            try
            {
                SQLite.SQLiteAsyncConnection connection = null;
                // Retries until the connection factory returns a connection, with no delay and no
                // limit.
                while (connection == null)
                {
                    connection = _sqLiteConnectionFactory.GetMainDatabaseAsyncConnection();
                }

                var unit = new UnitOfWork(connection, new DatabaseAccessProviderFactory(), this);
                lock (_locker)
                {
                    _units.Add(unit);
                    // Cleared on every add, so Disable waits for this unit to be disposed.
                    _canBeDisabledResetEvent.Reset();
                }

                return unit;
            }
            finally
            {
                _creationDisabledSemaphore.Release();
            }
        }

        public void Delete(UnitOfWork unit)
        {
            lock (_locker)
            {
                if (_units.Contains(unit))
                {
                    _units.Remove(unit);
                }

                // Signals even when the unit was not in the list, as long as the list ends up
                // empty.
                if (!_units.Any())
                {
                    _canBeDisabledResetEvent.Set();
                }
            }
        }


        /// <summary>
        /// A second call while disabled does nothing, since _enabled is already false.
        /// </summary>
        public async Task Disable()
        {
            if(_enabled)
            {
                await _creationDisabledSemaphore.WaitAsync().ConfigureAwait(false);
                await Task.Run(() =>
                {
                    // On timeout the pool is still reset after the report is sent, even though
                    // units remain open.
                    if (!_canBeDisabledResetEvent.WaitOne(TimeSpan.FromSeconds(DisableTimeout)))
                    {
                        TraceTimeout();
                    }
                    SQLite.SQLiteAsyncConnection.ResetPool();
                }).ConfigureAwait(false);
                _enabled = false;
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
        }

        private static void TraceTimeout()
        {
            var msg = "UnitOfWorkFactory.Disable() timed out. Possibly there are undisposed instances of IUnitOfWork";
            ErrorSenderGateway.Send(new ErrorTrackData(NetworkManagerGateway.GetVersion(),NetworkManagerGateway.GetApplicationId(),msg,NetworkManagerGateway.GetCountryCode(),NetworkManagerGateway.GetLanguageCode(),NetworkManagerGateway.GetOsVersion(),NetworkManagerGateway.GetDeviceModel(), NetworkManagerGateway.GetDeviceManufacturer()));
        }

        public void Enable()
        {
            // Releasing only when disabled keeps the semaphore from going above its maximum of
            // one, which would throw SemaphoreFullException.
            if (!_enabled)
            {
                _enabled = true;
                _creationDisabledSemaphore.Release();
            }
        }

        public IUnitOfWork CreateForUpdateCopy()
        {
            _creationBackupDisabledSemaphore.Wait();
            try
            {
                var connection = _sqLiteConnectionFactory.GetBackupDatabaseAsyncConnection();

                var unit = new UnitOfWork(connection,new DatabaseAccessProviderFactory().ForUpdateCopy(), this);
                lock (_locker)
                {
                    _units.Add(unit);
                    _canBeDisabledResetEvent.Reset();
                }

                return unit;
            }
            finally
            {
                _creationBackupDisabledSemaphore.Release();
            }
        }
    }
}

/*
 * Wraps one SQLite async connection for a batch of work and guards writes with an access lock.
 * EnterWriteTransaction claims the lock at most once per unit. Commit, OptimizeFtsTable and
 * Execute commit on the underlying connection but keep the lock. The lock is released only in
 * Dispose, where the unit also removes itself from the factory that created it.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using VelbeVik.Services.Base.Fts;
using VelbeVik.Services.Utilities.DataAccess;
using SQLite;

namespace VelbeVik.Services.Base.UnitOfWork
{
    public sealed class UnitOfWork: IUnitOfWork
    {
        private readonly UnitOfWorkFactory _factory;
        private readonly IAccessProvider _writeAccessProvider;

        /// <summary>
        /// Set once the lock is claimed and never cleared, so later writes on this unit skip
        /// ClaimAccess.
        /// </summary>
        private bool _inWriteTransaction;
        private IAccessLock _lock;

        public SQLiteAsyncConnection AsyncConnection { get; }

        public UnitOfWork(SQLiteAsyncConnection connection, IAccessProvider writeAccessProvider, UnitOfWorkFactory factory = null)
        {
            _writeAccessProvider = writeAccessProvider;
            _factory = factory;
            AsyncConnection = connection;
        }

        /// <summary>
        /// Exceptions from releasing the lock or from the factory removal are caught, so Dispose
        /// never throws.
        /// </summary>
        public void Dispose()
        {
            try
            {
                
                if (_inWriteTransaction)
                {
                    _lock?.Release();
                }

                _factory?.Delete(this);
                GC.SuppressFinalize(this);
            }
            catch (Exception)
            {
                
            }
        }

        [Conditional("DEBUG")]
        private void EmitDisposalInfo()
        {
            if (AsyncConnection.GetConnection().Trace)
            {
                AsyncConnection.GetConnection().Tracer("Disposing UOW");
            }
        }

        public void Commit()
        {
            AsyncConnection.GetConnection().Commit();
        }

        public async Task<int> OptimizeFtsTable<T, TEntityKey>() where T : IFtsEntity<TEntityKey>
        {
            await EnterWriteTransaction();
            var optimizeResult = FtsQueryExtensions.OptimizeFtsTable<T, TEntityKey>(AsyncConnection.GetConnection());
            AsyncConnection.GetConnection().Commit();
            return optimizeResult;
        }

        public async Task EnterWriteTransaction()
        {
            if (_inWriteTransaction)
            {
                return;
            }
            _lock = await _writeAccessProvider.ClaimAccess();
            _inWriteTransaction = true;
        }

        /// <summary>
        /// Runs each semicolon-separated statement in order under the write lock, then commits
        /// once; a failing statement throws before the commit.
        /// </summary>
        public async Task Execute(IQuery query)
        {
            await EnterWriteTransaction();
            var singleQueries = query.GetSingleQueries();
            
            foreach (var singleQuery in singleQueries)
            {
                await AsyncConnection.ExecuteScalarAsync<object>(singleQuery);
            }

            AsyncConnection.GetConnection().Commit();
        }
    }
}

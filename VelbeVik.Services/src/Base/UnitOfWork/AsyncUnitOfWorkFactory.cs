/*
 * Hands out AsyncUnitOfWork instances: Create wraps the main database connection and
 * CreateForUpdateCopy wraps the backup database connection. It neither tracks nor locks the units
 * it returns.
 */
using VelbeVik.Services.Utilities.DataAccess;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using SQLite;

namespace VelbeVik.Services.Base.UnitOfWork
{
    public class AsyncUnitOfWorkFactory : IAsyncUnitOfWorkFactory
    {
        private readonly ISQLiteConnectionFactory _sqLiteAsyncConnectionFactory;

        /// <summary>
        /// Takes the connection factory from the static Resolver, so the factory must be registered
        /// before construction.
        /// </summary>
        public AsyncUnitOfWorkFactory()
        {
            _sqLiteAsyncConnectionFactory = Resolver.Resolve<ISQLiteConnectionFactory>();
        }

        public IAsyncUnitOfWork Create()
        {
            var asyncConnection = _sqLiteAsyncConnectionFactory.GetMainDatabaseAsyncConnection();

            return new AsyncUnitOfWork(asyncConnection);
        }

        public IAsyncUnitOfWork CreateForUpdateCopy()
        {
            var asyncConnection = _sqLiteAsyncConnectionFactory.GetBackupDatabaseAsyncConnection();
            return new AsyncUnitOfWork(asyncConnection);
        }
    }
}

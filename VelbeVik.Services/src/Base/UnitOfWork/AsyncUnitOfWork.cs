/*
 * Wraps one SQLite async connection passed in at construction and exposes it without a public
 * setter.
 */
using SQLite;

namespace VelbeVik.Services.Base.UnitOfWork
{
    public class AsyncUnitOfWork : IAsyncUnitOfWork
    {
        public AsyncUnitOfWork(SQLiteAsyncConnection connection)
        {
            Connection = connection;
        }

        public SQLiteAsyncConnection Connection { get; private set; }
    }
}

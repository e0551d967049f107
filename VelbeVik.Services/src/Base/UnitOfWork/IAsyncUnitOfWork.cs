/*
 * Exposes the SQLite asynchronous connection the unit of work runs on.
 */
using SQLite;

namespace VelbeVik.Services.Base.UnitOfWork
{
    public interface IAsyncUnitOfWork
    {
        SQLiteAsyncConnection Connection { get; }
    }
}

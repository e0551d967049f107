/*
 * Disposable unit of work over an SQLite async connection: committing, entering write
 * transactions, running IQuery statements and optimizing the full-text table of an IFtsEntity
 * type.
 */
using VelbeVik.Services.Base.Fts;
using SQLite;
using System.Threading.Tasks;

namespace VelbeVik.Services.Base.UnitOfWork
{
    public interface IUnitOfWork : System.IDisposable
    {
        SQLiteAsyncConnection AsyncConnection { get; }
        void Commit();

        Task<int> OptimizeFtsTable<T, TEntityKey>() where T : IFtsEntity<TEntityKey>;

        Task EnterWriteTransaction();

        Task Execute(IQuery query);
    }
}

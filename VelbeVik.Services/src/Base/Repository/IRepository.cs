/*
 * Data access for one entity type: counting, reading, inserting, updating, deleting and clearing
 * its table, plus access to its unit of work.
 */
using VelbeVik.Services.Base.UnitOfWork;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VelbeVik.Services.Base.Repository
{
    public interface IRepository<T> where T : class
    {
        /// <summary>
        /// Count and GetByKey are synchronous; every other operation returns a task.
        /// </summary>
        int Count();

        Task<IList<T>> GetAll();

        Task<int> Insert(T item);

        T GetByKey<TKey>(TKey keyValue);

        Task InsertOrReplace(T item);

        Task Delete(T item);

        Task InsertAll(IEnumerable<T> items);

        Task InsertOrReplaceAll(IEnumerable<T> items);

        Task Update(T item);

        Task UpdateAll(IEnumerable<T> items);

        Task ClearTable();

        IUnitOfWork UnitOfWork { get; }
    }
}

/*
 * Generic sqlite-net repository over one entity table, reached through the connection of an
 * IUnitOfWork. Each write first calls EnterWriteTransaction, then runs the sqlite-net call, then
 * commits. In UnitOfWork, EnterWriteTransaction claims the write lock once and keeps it until the
 * unit is disposed, so later writes on the same unit reuse it. Reads skip the lock: Count and the
 * key lookups run synchronously on the underlying connection, and GetAll runs asynchronously. A
 * repository built with the parameterless constructor has no unit until a subclass sets
 * UnitOfWork.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.Utilities.DataAccess;
using SQLite;

namespace VelbeVik.Services.Base.Repository
{
    public partial class Repository<T>:IRepository<T>,IRepositoryNonGeneric where T:class,new ()
    {
        public Repository()
        {
            
        }
        
        public Repository(IUnitOfWork unitOfWork)
        {
            UnitOfWork = unitOfWork;
        }

        public virtual IUnitOfWork UnitOfWork { get; protected set; }

        /// <summary>
        /// This is null while no unit is set, so any data call on such a repository throws a
        /// NullReferenceException.
        /// </summary>
        protected virtual SQLiteAsyncConnection AsyncConnection => UnitOfWork?.AsyncConnection;

        /// <summary>
        /// Gets records count
        /// </summary>
        /// <exception cref="SQLite.SQLiteException">If a database error occurs</exception>
        /// <returns>Number of table records</returns>
        public virtual int Count()
        {
            return AsyncConnection.GetConnection().Table<T>().Count();
        }

        ///<summary>
        /// Gets all table records
        ///</summary>
        ///<exception cref="SQLite.SQLiteException">If a database error occurs</exception>
        ///<returns>List of type T</returns>
        public virtual async Task<IList<T>> GetAll()
        {
            return await AsyncConnection.Table<T>().ToListAsync();
        }

        /// <summary>
        /// Returns the count that sqlite-net's InsertAsync reports, which is the number of rows
        /// added.
        /// </summary>
        public virtual async Task<int> Insert(T item)
        {
            await UnitOfWork.EnterWriteTransaction();
            var result = await AsyncConnection.InsertAsync(item);
            UnitOfWork.Commit();
            return result;
        }

        /// <summary>
        /// Builds the lookup from the table name and the first primary-key column of T, and binds
        /// the key as a string, so 42 is sent as "42". SingleOrDefault returns null when no row
        /// matches and throws if more than one does.
        /// </summary>
        public virtual T GetByKey<TKey>(TKey keyValue)
        {
            var itemQuery = $"SELECT * FROM {TableInfoRetriever.GetTableName(typeof(T))} WHERE {TableInfoRetriever.GetFirstPrimaryKeyTableName(typeof(T))} = ?";
            return AsyncConnection.GetConnection().Query<T>(itemQuery, Convert.ToString(keyValue)).SingleOrDefault();
        }
        
        public virtual async Task InsertOrReplace(T item)
        {
            await UnitOfWork.EnterWriteTransaction();
            await AsyncConnection.InsertOrReplaceAsync(item);
            UnitOfWork.Commit();
        }

        public virtual async Task Delete(T item)
        {
            await UnitOfWork.EnterWriteTransaction();
            await AsyncConnection.DeleteAsync(item);
            UnitOfWork.Commit();
        }

        /// <summary>
        /// A null sequence is ignored. Each item goes through InsertOrReplace on its own, so each
        /// item gets its own commit. An item that raises SQLiteException is skipped and the rest
        /// continue.
        /// </summary>
        public virtual async Task InsertOrReplaceAll(IEnumerable<T> items)
        {
            if (items == null)
            {
                return;
            }

            // Sets synchronous to OFF on the connection, so SQLite no longer waits for writes to
            // reach disk; the setting stays for later statements on that connection.
            await AsyncConnection.ExecuteAsync("PRAGMA synchronous = 0;");
            
            foreach (var item in items)
            {
                try
                {
                    await InsertOrReplace(item);
                }
                catch (SQLiteException)
                {

                }
            }
        }

        public virtual async Task ClearTable()
        {
            await UnitOfWork.EnterWriteTransaction();
            await AsyncConnection.DeleteAllAsync<T>();
            UnitOfWork.Commit();
        }

        /// <summary>
        /// Updates item
        /// </summary>
        /// <param name="item">Item to update</param>
        /// <returns></returns>
        /// <exception cref="SQLite.SQLiteException">If a database error occurs</exception>
        public virtual async Task Update(T item)
        {
            await UnitOfWork.EnterWriteTransaction();
            await AsyncConnection.UpdateAsync(item);
            UnitOfWork.Commit();
        }

        /// <summary>
        /// Updates items
        /// </summary>
        /// <param name="items">Items to update</param>
        /// <returns></returns>
        /// <exception cref="SQLite.SQLiteException">If a database error occurs</exception>
        public virtual async Task UpdateAll(IEnumerable<T> items)
        {
            await UnitOfWork.EnterWriteTransaction();
            await AsyncConnection.UpdateAllAsync(items);
            UnitOfWork.Commit();
        }

        public virtual async Task InsertAll(IEnumerable items)
        {
            await UnitOfWork.EnterWriteTransaction();
            await AsyncConnection.InsertAllAsync(items);

            UnitOfWork.Commit();
        }

        public async Task InsertAll(IEnumerable<T> items)
        {
            await AsyncConnection.ExecuteAsync("PRAGMA synchronous = 0;");

            await UnitOfWork.EnterWriteTransaction();
            await AsyncConnection.InsertAllAsync(items);

            UnitOfWork.Commit();
        }

        public virtual T GetByKeyIfExists<TKey>(TKey idValue)
        {
            var itemQuery = $"SELECT * FROM {TableInfoRetriever.GetTableName(typeof(T))} WHERE {TableInfoRetriever.GetFirstPrimaryKeyTableName(typeof(T))} = ?";
            return AsyncConnection.GetConnection().Query<T>(itemQuery, Convert.ToString(idValue)).SingleOrDefault();
        }
    }
}

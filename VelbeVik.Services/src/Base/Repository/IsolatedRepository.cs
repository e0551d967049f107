using System.Collections.Generic;
using System.Threading.Tasks;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.Utilities;

namespace VelbeVik.Services.Base.Repository
{
    /// <summary>
    /// A repository for usage with a generic and external types of an entity.
    /// Allows to perform operations on the entity type through items of <typeparamref name="TDto"/>, which are mapped to <typeparamref name="TEntity"/>.
    /// </summary>
    /// <typeparam name="TEntity">Internal domain model of a Repository.</typeparam>
    /// <typeparam name="TDto">External Domain model of a repository used for passing instances of a generic types.</typeparam>
    public class IsolatedRepository<TEntity, TDto> : Repository<TEntity> where TEntity : class, new()
    {
        /// <summary>
        /// Requires a unit of work; every write goes through its write lock.
        /// </summary>
        protected IsolatedRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        /// <summary>
        /// Inserts <typeparamref name="TEntity"/>
        /// </summary>
        /// <param name="e">Item to insert</param>
        /// <exception cref="SQLite.SQLiteException">If a database error occurs</exception>
        /// <returns>No results</returns>
        protected async Task InsertInternal(TEntity e)
        {
            // Takes the unit's write lock before writing; the lock stays held until the unit is
            // disposed.
            await UnitOfWork.EnterWriteTransaction();
            await AsyncConnection.InsertAsync(e);
            UnitOfWork.Commit();
        }

        /// <summary>
        /// Inserts <typeparamref name="TDto"/>
        /// </summary>
        /// <param name="item">Item to insert</param>
        /// <exception cref="SQLite.SQLiteException">If a database error occurs</exception>
        /// <returns>No results</returns>
        public virtual Task Insert(TDto item)
        {
            return InsertInternal(item.Map<TEntity>());
        }


        /// <summary>
        /// Inserts or replaces (if exist) <typeparamref name="TDto"/>
        /// </summary>
        /// <param name="item">Item to to be inserted or replaced</param>
        /// <exception cref="SQLite.SQLiteException">If a database error occurs</exception>
        /// <returns>No results</returns>
        public virtual async Task InsertOrReplace(TDto item)
        {
            // Resolves to the base-class InsertOrReplace(TEntity) overload, not to this method.
            await InsertOrReplace(item.Map<TEntity>());
        }

        /// <summary>
        /// Deletes <typeparamref name="TDto"/>
        /// </summary>
        /// <param name="item">Item to delete</param>
        /// <returns>No results</returns>
        /// <exception cref="SQLite.SQLiteException">If a database error occurs</exception>
        public virtual async Task Delete(TDto item)
        {
            await Delete(item.Map<TEntity>());
        }

        /// <summary>
        /// Inserts all <typeparamref name="TDto"/>
        /// </summary>
        /// <param name="items">Items to insert</param>
        /// <returns>No results</returns>
        /// <exception cref="SQLite.SQLiteException">If a database error occurs</exception>
        public virtual async Task InsertAll(IEnumerable<TDto> items)
        {
            // Maps the whole collection and then calls the base overload for entity collections.
            await InsertAll(items.Map<IEnumerable<TEntity>>());
        }


        /// <summary>
        /// Inserts or replaces (if exist) each <typeparamref name="TDto"/>
        /// </summary>
        /// <param name="items">Items to to be inserted or replaced. Null values are allowed</param>
        /// <returns>No results</returns>
        /// <exception cref="SQLite.SQLiteException">If a database error occurs</exception>
        public virtual async Task InsertOrReplaceAll(IEnumerable<TDto> items)
        {
            // The base overload returns early on null and skips items that fail with
            // SQLiteException.
            await InsertOrReplaceAll(items.Map<IEnumerable<TEntity>>());
        }

        
        /// <summary>
        /// Updates the record identified by the item's primary key.
        /// </summary>
        /// <param name="item">Item to update</param>
        /// <returns>No results</returns>
        /// <exception cref="SQLite.SQLiteException">If a database error occurs</exception>
        public virtual async Task Update(TDto item)
        {
            await Update(item.Map<TEntity>());
        }

        /// <summary>
        /// Updates the record identified by the primary key for each item in collection.
        /// </summary>
        /// <param name="items">Items to update</param>
        /// <returns>No results</returns>
        /// <exception cref="SQLite.SQLiteException">If a database error occurs</exception>
        public virtual async Task UpdateAll(IEnumerable<TDto> items)
        {
            await UpdateAll(items.Map<IEnumerable<TEntity>>());
        }
    }
}

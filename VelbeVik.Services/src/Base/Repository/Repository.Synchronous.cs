/*
 * Gives Repository<T> its synchronous SQLite access: inserts, updates, deletes, raw queries, and
 * selects built from the table name and first primary-key column that TableInfoRetriever reports
 * for T. Every call goes through Connection. When no direct connection was passed in, Connection
 * uses the synchronous connection behind the async one, so both construction routes reach a
 * database. Query add-ons from RepositoryHelper can extend the SQL in SelectAll and replace its
 * default ordering.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using VelbeVik.Services.Base.UnitOfWork;
using DRAVEVIO.DRASALIN.Common.Helper;
using VelbeVik.Services.Utilities.DataAccess;
using SQLite;
using VelbeVik.Services.Base.Entities;
using VelbeVik.Services.ContentItem;

namespace VelbeVik.Services.Base.Repository
{
    /// <summary>
    /// The synchronous members of Repository, over the unit of work's connection (or the two given
    /// connections).
    /// </summary>
    public partial class Repository<T> where T : class, new()
    {
        private readonly SQLiteConnection _connection;
        private readonly SQLiteConnection _connectionSlow;

        /// <summary>
        /// Prefers the connection given to the constructor and otherwise uses the one behind
        /// AsyncConnection; it is null when neither exists.
        /// </summary>
        protected SQLiteConnection Connection => _connection ?? AsyncConnection?.GetConnection();
        /// <summary>
        /// A null slow connection is allowed and falls back to Connection.
        /// </summary>
        protected SQLiteConnection ConnectionSlow => _connectionSlow ?? Connection;

        /// <summary>
        /// Expression-bodied, so the add-on map is fetched again on every access instead of being
        /// cached.
        /// </summary>
        private Dictionary<Type, string> _queryAddOnsMap => RepositoryHelper.GetQueryAddOns();
        private string _tableName => TableInfoRetriever.GetTableName(typeof(T));

        public Repository(SQLiteConnection connection, SQLiteConnection connectionSlow)
        {
            _connection = connection;
            _connectionSlow = connectionSlow;
        }

        #region Insert

        /// <summary>
        /// Virtual so derived repositories can change how a mapped row is inserted; returns the
        /// provider's inserted-row count.
        /// </summary>
        protected virtual int InsertInternal(T item)
        {
            return Connection.Insert(item);
        }

        public int Save(T item)
        {
            // Save only updates the row whose primary key matches; it does not insert a missing
            // row.
            return Connection.Update(item);
        }

        public bool Exists(object primeryKeyValue)
        {
            // If search object doesn't exists in database it should return null;
            var searchResult = SelectById(primeryKeyValue);
            return searchResult != null;
        }

        #endregion

        #region Delete

        public virtual int Delete(IEnumerable<T> entity)
        {
            int rows = 0;
            // All deletes share one transaction, so an exception part-way rolls back the earlier
            // deletes; rows adds up each delete's reported count.
            Connection.RunInTransaction(() =>
            {
                foreach (var item in entity)
                {
                    rows += Connection.Delete<T>(item);
                }
            });

            return rows;
        }

        #endregion

        #region Query (default)

        public IList<T> Query(string query, params object[] args)
        {
            return Connection.Query<T>(query, args);
        }

        public IList<T> QueryList(ExpandableQuery<T> eq)
        {
            return Connection.Query<T>(eq.SQLQuery, eq.Params);
        }
        #endregion

        public List<T> SelectByIds(IEnumerable<string> ids)
        {
            // Makes each id a quoted SQL literal, doubles embedded quotes and turns null into an
            // empty string, e.g. ab'c becomes 'ab''c'.
            var escapedList = from x in ids select string.Format("'{0}'", (x ?? string.Empty).Replace("'", "''"));
            var joinedIds = string.Join(",", escapedList);

            // An empty id list produces in (), which SQLite accepts and which matches no rows.
            return Query("SELECT * FROM " + _tableName + " WHERE " + TableInfoRetriever.GetFirstPrimaryKeyTableName(typeof(T)) + " in (" + joinedIds + ") ").ToList();
        }

        public List<T> SelectAll(bool ascending = true)
        {
            var sortOrder = ascending ? " ASC" : " DESC";
            var query = "SELECT * FROM " + _tableName;

            // An add-on that contains ORDER supplies its own ordering, so the default ORDER BY on
            // the key is dropped to avoid a second clause.
            if (_queryAddOnsMap.ContainsKey(typeof(T)))
            {
                var additionalQuery = _queryAddOnsMap[typeof(T)];
                query += additionalQuery;

                if (additionalQuery.Contains("ORDER"))
                {
                    sortOrder = null;
                }
            }

            // E.g. ascending with no add-on gives SELECT * FROM table ORDER BY key ASC.
            query += sortOrder == null ? null : " ORDER BY " + TableInfoRetriever.GetFirstPrimaryKeyTableName(typeof(T)) + sortOrder;

            return Query(query).ToList();
        }

        public T SelectById(object primaryKeyValue)
        {
            var query = "SELECT * FROM " + _tableName + " WHERE " + TableInfoRetriever.GetFirstPrimaryKeyTableName(typeof(T)) + " = ?";
            // The key is bound as a parameter; with no match, FindWithQuery yields null, which is
            // what Exists tests.
            return Connection.FindWithQuery<T>(query, primaryKeyValue);
        }
    }
}

using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using VelbeVik.Services.Base.UnitOfWork;
using DRAVEVIO.DRASALIN.Common.Helper;
using DRAVEVIO.DRASALIN.Common.Interfaces.Managers;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using VelbeVik.Services.Utilities.DataAccess;
using SQLite;
using VelbeVik.Services.Base.Entities;
using VelbeVik.Services.ContentItem;

namespace VelbeVik.Services.Base.Repository
{
    /// <summary>
    /// SQLite access for one entity type, through the connections of a unit of work. The table name
    /// is worked out once, in the constructor.
    /// </summary>
    public class Repository<T> : IRepository<T>, IRepositoryNonGeneric where T : class, new()
    {
        protected SQLiteConnection Connection { get; }
        protected SQLiteConnection ConnectionSlow { get; }

        private readonly Dictionary<Type, string> _queryAddOnsMap;
        private readonly string _tableName;

        /// <summary>
        /// Major constructor for data access layer. Should be provided with active UnitOfWork
        /// Unit of work is responsible for having connection active
        /// </summary>
        public Repository(IUnitOfWork unitOfWork)
        {
            Connection = unitOfWork.ConnectionBase;
            ConnectionSlow = unitOfWork.ConnectionSlowBase;

            // Extra SQL for some types is appended by SelectAll.
            _queryAddOnsMap = RepositoryHelper.GetQueryAddOns();
            _tableName = TableInfoRetriever.GetTableName(typeof(T));
        }

        public Repository(SQLiteConnection connection, SQLiteConnection connectionSlow)
        {
            Connection = connection;
            ConnectionSlow = connectionSlow;

            _queryAddOnsMap = RepositoryHelper.GetQueryAddOns();
            _tableName = TableInfoRetriever.GetTableName(typeof(T));
        }

        public virtual int Count()
        {
            return Connection.ExecuteScalar<int>(string.Format("SELECT COUNT(*) FROM {0}", _tableName));
        }

        #region Insert

        public virtual int Insert(T item)
        {
            return InsertInternal(item);
        }

        protected virtual int InsertInternal(T item)
        {
            return Connection.Insert(item);
        }

        public int Save(T item)
        {
            return Connection.Update(item);
        }

        /// <summary>
        /// The whole batch is one transaction, so a failing row rolls back every insert; the time
        /// taken is written to the debug output and the log manager.
        /// </summary>
        public virtual void InsertAll(IEnumerable<T> items)
        {
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            Connection.RunInTransaction(() =>
            {
                foreach (T item in items)
                {
                    // Goes through InsertInternal so subclasses can change how a row is stored.
                    InsertInternal(item);
                }
            });
            stopWatch.Stop();
            
            // Get the elapsed time as a TimeSpan value.
            TimeSpan ts = stopWatch.Elapsed;
            
            var timeMsg = string.Format(
                "Update time: {0}:{1}.{2} | type: {3}",
                ts.Minutes,
                ts.Seconds, 
                ts.Milliseconds,
                items.GetType());
            Debug.WriteLine(timeMsg);

            Resolver.Resolve<ILogManager>().Info(LogType.DbTransaction, timeMsg);
        }

        /// <summary>
        /// The items are cast to T lazily; an item of another type throws during the transaction.
        /// </summary>
        void IRepositoryNonGeneric.InsertAll(IEnumerable items)
        {
            InsertAll(items.Cast<T>());
        }

        public bool Exists(object primeryKeyValue)
        {
            // If search object doesn't exists in database it should return null;
            var searchResult = SelectById(primeryKeyValue);
            return searchResult != null;
        }

        #endregion

        #region Delete

        public virtual int Delete(T entity)
        {
            return Connection.Delete<T>(entity);
        }
        
        public virtual int Delete(IEnumerable<T> entity)
        {
            int rows = 0;
            // One transaction, so either all rows are deleted or none; the total number of deleted
            // rows is returned.
            Connection.RunInTransaction(() =>
            {
                foreach (var item in entity)
                {
                    rows += Connection.Delete<T>(item);
                }
            });

            return rows;
        }

        /// <summary>
        /// Deletes every row but keeps the table; returns the number of rows removed.
        /// </summary>
        public int ClearTable()
        {
            var cmdText = "DELETE FROM " + TableInfoRetriever.GetTableName(typeof(T));
            return Connection.Execute(cmdText);
        }

        void IRepositoryNonGeneric.ClearTable()
        {
            ClearTable();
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
            // Single quotes are doubled and null ids become ''; an empty id list gives "in ()".
            var escapedList = from x in ids select string.Format("'{0}'", (x ?? string.Empty).Replace("'", "''"));
            var joinedIds = string.Join(",", escapedList);

            return Query("SELECT * FROM " + _tableName + " WHERE " + TableInfoRetriever.GetPrimeryKeyFieldName(typeof(T)) + " in (" + joinedIds + ") ").ToList();
        }

        public List<T> SelectAll(bool ascending = true)
        {
            var sortOrder = ascending ? " ASC" : " DESC";
            var query = "SELECT * FROM " + _tableName;

            if (_queryAddOnsMap.ContainsKey(typeof(T)))
            {
                var additionalQuery = _queryAddOnsMap[typeof(T)];
                query += additionalQuery;

                // If the extra SQL already has an ORDER clause, no ASC or DESC is added, because
                // the ascending flag would break its syntax.
                if (additionalQuery.Contains("ORDER"))
                {
                    sortOrder = null;
                }
            }

            query += sortOrder;

            return Query(query).ToList();
        }

        public T SelectById(object predefinedPortfolioId)
        {
            // The key value is passed as a parameter; if nothing is found, null is returned.
            var query = "SELECT * FROM " + _tableName + " WHERE " + TableInfoRetriever.GetPrimeryKeyFieldName(typeof(T)) + " = ?";
            return Connection.FindWithQuery<T>(query, predefinedPortfolioId);
        }
    }
}

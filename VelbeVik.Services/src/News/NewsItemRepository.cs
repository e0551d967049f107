/*
 * Stores news items in the SQLite "News" table and reads them back through the base repository.
 * Read queries load every row with GetAll and then filter and sort in memory, newest publication
 * date first. They can hide internal items and can split the rows by the "LOCAL" category. Bulk
 * updates and deletes run raw SQL after entering a write transaction on the unit of work, then
 * commit it.
 */
using VelbeVik.Services.Base;
using VelbeVik.Services.Base.Repository;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.Utilities.DataAccess;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace VelbeVik.Services.News
{
    [Table("News")]
    public class NewsItem : IModel<int>, IInternal
    {
        /// <summary>
        /// The string NewsId is the real primary key; the int Id below is marked Ignore and so has
        /// no column.
        /// </summary>
        [PrimaryKey, Indexed]
        public string NewsId { get; set; }
        public DateTime PublicationDate { get; set; }
        public string Title { get; set; }
        public string CategoryId { get; set; }
        public string Abstract { get; set; }
        public string Headline { get; set; }
        public string Content { get; set; }
        public string ImageUrl { get; set; }
        public bool IsInternal { get; set; }
        public string ETag { get; set; }
        public bool IsNotification { get; set; }
        public string ParentCategoryId { get; set; }
        public bool IsFromTheLastUpdate { get; set; }
        public bool HasBeenRead { get; set; }

        [Ignore, AutoIncrement]
        public int Id { get; set; }

        public void MarkAsRead()
        {
            HasBeenRead = true;
        }
    }

    public class NewsItemRepository : Repository<NewsItem>, INewsItemRepository
    {
        public NewsItemRepository(IUnitOfWork unitOfWork)
            : base(unitOfWork)
        {
        }

        public async Task<IEnumerable<NewsItem>> GetAllOrdered(bool showInternal)
        {
            var all = await GetAll();

            // With showInternal true nothing is filtered; otherwise items flagged IsInternal are
            // dropped before sorting.
            return showInternal ? all.OrderByDescending(item => item.PublicationDate) : all.Where(newsItem => !newsItem.IsInternal).OrderByDescending(item => item.PublicationDate);
        }

        public async Task<IEnumerable<NewsItem>> GetLocalOrdered(bool showInternal)
        {
            var all = await GetAll();

            // Equals is called on each row's CategoryId, so a null CategoryId throws
            // NullReferenceException. The match is exact and case-sensitive.
            return !showInternal ? all.Where(newsItem => !newsItem.IsInternal && newsItem.CategoryId.Equals("LOCAL")).OrderByDescending(item => item.PublicationDate) : all.Where(newsItem => newsItem.CategoryId.Equals("LOCAL")).OrderByDescending(item => item.PublicationDate);
        }
        public async Task<IEnumerable<NewsItem>> GetWithoutLocalOrdered(bool showInternal)
        {
            var all = await GetAll();

            return !showInternal ? all.Where(newsItem => !newsItem.IsInternal && !newsItem.CategoryId.Equals("LOCAL")).OrderByDescending(item => item.PublicationDate) : all.Where(newsItem =>!newsItem.CategoryId.Equals("LOCAL")).OrderByDescending(item => item.PublicationDate);
        }

        public async Task ResetAllNewsEtag()
        {
            // One statement sets ETag to '0' on every row, with the table name taken from the
            // NewsItem mapping. The write transaction is entered before the statement runs and
            // committed after it.
            var sql = $"UPDATE {TableInfoRetriever.GetTableName(typeof(NewsItem))} SET ETag = '0'";
            await UnitOfWork.EnterWriteTransaction();
            await AsyncConnection.ExecuteAsync(sql);
            UnitOfWork.Commit();
        }

        public async Task RemoveIsFromTheLastUpdateFlagInOldNews()
        {
            // Clears IsFromTheLastUpdate on every row, using the same transaction steps as the
            // ETag reset.
            var sql = $"UPDATE {TableInfoRetriever.GetTableName(typeof(NewsItem))} SET IsFromTheLastUpdate = '0'";
            await UnitOfWork.EnterWriteTransaction();
            await AsyncConnection.ExecuteAsync(sql);
            UnitOfWork.Commit();
        }

        public override NewsItem GetByKey<TKey>(TKey keyValue)
        {
            // Queries synchronously on the underlying SQLiteConnection because the override
            // returns a NewsItem, not a task. The key is converted to a string to match NewsId, so
            // 42 becomes "42"; no match gives null.
            var conn = (AsyncConnection.GetConnection() as SQLiteConnection);

            return conn.Query<NewsItem>(
                $"SELECT * FROM {TableInfoRetriever.GetTableName(typeof(NewsItem))} WHERE {nameof(NewsItem.NewsId)} = ?", Convert.ToString(keyValue)).FirstOrDefault();
        }

        public async Task DeleteByKey(string newsId)
        {
            await UnitOfWork.EnterWriteTransaction();
            // The id is passed as a bound parameter rather than spliced into the SQL text.
            await AsyncConnection.ExecuteAsync($"DELETE FROM {TableInfoRetriever.GetTableName(typeof(NewsItem))} WHERE NewsId = ?", newsId);
            UnitOfWork.Commit();
        }
    }
}

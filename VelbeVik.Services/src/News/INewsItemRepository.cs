/*
 * Repository of NewsItem records with ordered queries for all items, local items only, or all
 * items except local ones, each taking a showInternal flag. Two more async calls reset every news
 * ETag and remove the last-update flag from older news.
 */
using VelbeVik.Services.Base.Repository;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VelbeVik.Services.News
{
    public interface INewsItemRepository : IRepository<NewsItem>
    {
        Task<IEnumerable<NewsItem>> GetAllOrdered(bool showInternal);

        Task<IEnumerable<NewsItem>> GetLocalOrdered(bool showInternal);
        Task<IEnumerable<NewsItem>> GetWithoutLocalOrdered(bool showInternal);

        Task ResetAllNewsEtag();
        Task RemoveIsFromTheLastUpdateFlagInOldNews();
    }
}

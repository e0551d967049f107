/*
 * Searches by keyword and returns a PisSearchResult. The optional DataPage selects a page, and one
 * overload also takes a CancellationToken.
 */
using System.Threading;
using System.Threading.Tasks;
using VelbeVik.Services.Search;
using VelbeVik.Services.Utilities.Http;

namespace VelbeVik.Services.Pis
{
    public interface IPisOnlineSearcher
    {
        Task<PisSearchResult> SearchPisAsync(string keyWord, DataPage? page = null);

        Task<PisSearchResult> SearchPisAsync(string keyWord, CancellationToken ctx, DataPage? page = null);

    }
}

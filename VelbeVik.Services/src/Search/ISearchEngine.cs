/*
 * Asynchronous search returning FullTextSearchResult, with and without a DataPage;
 * IsPagingSupported and IsNetworkRequired let callers check this engine before choosing an
 * overload.
 */
using VelbeVik.Services.Utilities.Http;
using System.Threading;
using System.Threading.Tasks;

namespace VelbeVik.Services.Search
{
    public interface ISearchEngine
    {
        Task<FullTextSearchResult> SearchAsync(string phrase, CancellationToken ctx);

        Task<FullTextSearchResult> SearchAsync(string phrase, DataPage page, CancellationToken ctx);

        bool IsPagingSupported { get; }

        bool IsNetworkRequired { get; }
    }
}

/*
 * Runs a keyword search online when the network is up and returns a PisSearchResult. The overload
 * without a token delegates to the one with a token. That overload checks connectivity, builds a
 * relative URL from the keyword and optional page, and downloads and deserializes the result. When
 * offline, or when the download yields null, it returns PisSearchResult.EmptyResult instead.
 */
using System.Threading;
using System.Threading.Tasks;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using VelbeVik.Services.Download;
using VelbeVik.Services.Network;
using VelbeVik.Services.Search;
using VelbeVik.Services.Utilities.Http;
using VelbeVik.Services.Utilities.Url;

namespace VelbeVik.Services.Pis
{
    public class PisOnlineSearcher : IPisOnlineSearcher
    {
        private readonly IDownloadService _downloadService;
        private readonly IUrlGenerator _urlGenerator;
        private readonly INetworkManager _networkManager;

        public PisOnlineSearcher()
        {
            _downloadService = Resolver.Resolve<IDownloadService>();
            _urlGenerator = Resolver.Resolve<IUrlGenerator>();
            _networkManager = Resolver.Resolve<INetworkManager>();
        }

        public async Task<PisSearchResult> SearchPisAsync(string keyWord, DataPage? page = null)
        {
            // A default CancellationToken can never be cancelled, so this overload cannot be
            // cancelled by its caller.
            return await SearchPisAsync(keyWord, new CancellationToken(), page);
        }

        public async Task<PisSearchResult> SearchPisAsync(string keyWord, CancellationToken ctx,
            DataPage? page = null)
        {
            // When offline, no URL is built and no request is made.
            if (!_networkManager.IsConnected)
            {
                return PisSearchResult.EmptyResult;
            }

            var url = _urlGenerator.GetPisSearcherRelativeUrl(keyWord, page);
            // The URL is relative, so UrlType.Relative tells the download service to resolve it. A
            // null result becomes EmptyResult.
            return await _downloadService.GetAsync<PisSearchResult>(url, UrlType.Relative, ctx) ??
                   PisSearchResult.EmptyResult;
        }
    }
}

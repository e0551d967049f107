/*
 * Fetches data from relative URLs through the resolved download service: the store offers for one
 * product, and a boolean store-availability flag. Each URL comes from the URL generator. Each
 * request runs through FetchAsync, and the cancellation token is passed on to the download call.
 */
using VelbeVik.Services.Download;
using VelbeVik.Services.Utilities.Url;
using DRAVEVIO.DRASALIN.CommunicationModel.Model;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace VelbeVik.Services.ProductPrice
{
    public class StoreProductPriceService : IStoreProductPriceService
    {
        private readonly IDownloadService _downloadService;
        private readonly IUrlGenerator _urlGenerator;

        public StoreProductPriceService()
        {
            _downloadService = Resolver.Resolve<IDownloadService>();
            _urlGenerator = Resolver.Resolve<IUrlGenerator>();
        }

        public async Task<SubProductOffers> GetStoreOffersByProductId(string id, CancellationToken ct = default(CancellationToken))
        {
            // The URL is built before the delegate runs, so an exception here does not pass
            // through FetchAsync.
            var url = _urlGenerator.GetSubProductOffersRelativeUrl(id);

            return await FetchAsync(async () => 
            {
                return await _downloadService.GetAsync<SubProductOffers>(url, UrlType.Relative, ct);
            });
        }

        public async Task<bool> CheckIfMiraklStoreIsAvailable(CancellationToken ct = default)
        {
            var url = _urlGenerator.GetSubProductMirakleStoreAvabilityRelativeUrl();

            return await FetchAsync(async () =>
            {
                return await _downloadService.GetAsync<bool>(url, UrlType.Relative, ct);
            });
        }

        /// <summary>
        /// Awaits the delegate and returns its result. A failure is rethrown with "throw;", which
        /// keeps the original exception and its stack trace, so callers see the download service's
        /// exception directly.
        /// </summary>
        private async Task<T> FetchAsync<T>(Func<Task<T>> fetchFunc)
        {
            var result = default(T);

            try
            {
                result = await fetchFunc();
            }
            catch (Exception)
            {
                throw;
            }

            return result;
        }
    }
}

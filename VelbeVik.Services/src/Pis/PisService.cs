/*
 * Builds sub-product addresses with IUrlGenerator, then fetches and deserializes them through
 * IDownloadService. Each overload without a token passes CancellationToken.None to the version
 * that takes one. Lookups of a single sub-product, by id or by barcode, go through
 * GetSubProductOrNullAsync, which turns a Not Found answer into null. Every other call lets
 * download failures reach the caller. Most addresses are relative; the paged list and the barcode
 * lookup use absolute addresses, with the query string appended here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using VelbeVik.Services.Download;
using VelbeVik.Services.Utilities.Http;
using VelbeVik.Services.Utilities.Url;

namespace VelbeVik.Services.Pis
{
    using SubProductAttributeInfo = DRAVEVIO.DRASALIN.CommunicationModel.Model.PisProducts.SubProduct.AttributeInfo;
    using SubProductLinkInfo = DRAVEVIO.DRASALIN.CommunicationModel.Model.PisProducts.SubProduct.LinkInfo;
    using SubProductPrice = DRAVEVIO.DRASALIN.CommunicationModel.Model.PisProducts.SubProduct.PriceValue;
    using SubProductSearchResult = DRAVEVIO.DRASALIN.CommunicationModel.Model.PisProducts.SubProduct.SearchResult;

    /// <summary>
    /// The product information server's sub-product calls, at the addresses of UrlGenerator, in the
    /// user's country and language. The search filter goes into the query string (keyword, and one
    /// attrib=code:value per chosen value).
    /// </summary>
    public class PisService : IPisService
    {
        private readonly IDownloadService _downloadService;
        private readonly IUrlGenerator _urlGenerator;

        public PisService(IDownloadService downloadService, IUrlGenerator urlGenerator)
        {
            _downloadService = downloadService;
            _urlGenerator = urlGenerator;
        }

        /// <summary>
        /// Same as the token overload, but it cannot be cancelled.
        /// </summary>
        public Task<SubProduct> GetSubProductAsync(string id) => GetSubProductAsync(id, CancellationToken.None);

        /// <summary>
        /// Null when no sub-product has the id (the server answers Not Found).
        /// </summary>
        public Task<SubProduct> GetSubProductAsync(string id, CancellationToken ct) =>
            GetSubProductOrNullAsync(_urlGenerator.GetSubProductSingleRelativeUrl(id), UrlType.Relative, ct);

        public Task<SubProductSearchResult> SearchSubProductsAsync(string productCid, SubProductFilter filter, DataPage? page) =>
            SearchSubProductsAsync(productCid, filter, page, CancellationToken.None);

        /// <summary>
        /// page may be null; it is passed unchanged to the URL generator.
        /// </summary>
        public Task<SubProductSearchResult> SearchSubProductsAsync(string productCid, SubProductFilter filter, DataPage? page, CancellationToken ct)
        {
            // Each chosen value becomes its own attrib parameter. Code and value are joined with a
            // colon before escaping, so the colon goes out as %3A. A null filter or a null
            // AttribFilters gives no attrib parameters.
            var query = (filter?.AttribFilters ?? Enumerable.Empty<DRAVEVIO.DRASALIN.CommunicationModel.Model.PisProducts.SubProduct.AttributeFilter>())
                .Select(a => "attrib=" + Uri.EscapeDataString(a.Code + ":" + a.Value)).ToList();
            if (!string.IsNullOrEmpty(filter?.KeyWord))
            {
                query.Insert(0, "keyword=" + Uri.EscapeDataString(filter.KeyWord));
            }
            // For example, keyword "red" with one filter Color/Blue gives the list address
            // followed by ?keyword=red&attrib=Color%3ABlue. With neither a keyword nor a filter,
            // no '?' is added.
            var url = _urlGenerator.GetSubProductListPagedAbsoluteUrl(productCid, page) + (query.Any() ? "?" + string.Join("&", query) : string.Empty);
            return _downloadService.GetAsync<SubProductSearchResult>(url, UrlType.Absolute, ct);
        }

        public Task<IEnumerable<SubProductAttributeInfo>> GetAttribsForProductAsync(string productCid) => GetAttribsForProductAsync(productCid, CancellationToken.None);

        public Task<IEnumerable<SubProductAttributeInfo>> GetAttribsForProductAsync(string productCid, CancellationToken ct) =>
            _downloadService.GetAsync<IEnumerable<SubProductAttributeInfo>>(_urlGenerator.GetSubProductsAttribsRelativeUrl(productCid), UrlType.Relative, ct);

        public Task<IEnumerable<string>> GetAttribValuesAsync(string productCid, string attribCode) => GetAttribValuesAsync(productCid, attribCode, CancellationToken.None);

        public Task<IEnumerable<string>> GetAttribValuesAsync(string productCid, string attribCode, CancellationToken ct) =>
            _downloadService.GetAsync<IEnumerable<string>>(_urlGenerator.GetSubProductAttribValuesRelativeUrl(productCid, attribCode), UrlType.Relative, ct);

        public Task<IEnumerable<SubProductLinkInfo>> GetLinksAsync(string productCid, int resultNumber) => GetLinksAsync(productCid, resultNumber, CancellationToken.None);

        /// <summary>
        /// The first resultNumber links.
        /// </summary>
        public Task<IEnumerable<SubProductLinkInfo>> GetLinksAsync(string productCid, int resultNumber, CancellationToken ct) =>
            _downloadService.GetAsync<IEnumerable<SubProductLinkInfo>>(_urlGenerator.GetSubProductLinksRelativeUrl(productCid, new DataPage(0, resultNumber)), UrlType.Relative, ct);

        /// <summary>
        /// Returns the same task as GetSubProductPriceAsync, called without cancellation, although
        /// the name has no Async suffix.
        /// </summary>
        public Task<SubProductPrice> GetSubProductPrice(string id, string countryCode, string languageCode) =>
            GetSubProductPriceAsync(id, countryCode, languageCode, CancellationToken.None);

        public Task<SubProductPrice> GetSubProductPriceAsync(string id, string countryCode, string languageCode, CancellationToken ct) =>
            _downloadService.GetAsync<SubProductPrice>(_urlGenerator.GetSubProductPriceRelativeUrl(id, countryCode, languageCode), UrlType.Relative, ct);

        /// <summary>
        /// Null when no sub-product has the code (the server answers Not Found).
        /// </summary>
        public Task<SubProduct> GetSubProductByBarcode(string barcode, string countryCode, string languageCode, CancellationToken ct)
        {
            // Only the barcode goes through Uri.EscapeDataString; the country and language codes
            // are appended as passed.
            var url = _urlGenerator.GetSubProductByBarcodeAbsoluteUrl() + "?barcode=" + Uri.EscapeDataString(barcode) +
                      "&countryCode=" + countryCode + "&languageCode=" + languageCode;
            return GetSubProductOrNullAsync(url, UrlType.Absolute, ct);
        }

        /// <summary>
        /// The sub-product at the address; null when the server answers Not Found.
        /// </summary>
        private async Task<SubProduct> GetSubProductOrNullAsync(string url, UrlType urlType, CancellationToken ct)
        {
            // Only an HttpRequestException whose StatusCode is NotFound is turned into null. Any
            // other status, a request with no status, and cancellation reach the caller.
            try
            {
                return await _downloadService.GetAsync<SubProduct>(url, urlType, ct);
            }
            catch (HttpRequestException e) when (e.StatusCode == HttpStatusCode.NotFound)
            {
                return null;
            }
        }
    }
}

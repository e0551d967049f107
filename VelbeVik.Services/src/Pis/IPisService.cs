/*
 * Contract for sub-product data: fetching by id or barcode, searching under a product CID with a
 * SubProductFilter and a DataPage, listing attributes and their values, and fetching links and
 * prices. Most operations come in pairs, one without and one with a CancellationToken. The aliases
 * map short names onto the CommunicationModel PisProducts.SubProduct types, so
 * SubProductSearchResult and the other aliased results are those types.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VelbeVik.Services.Utilities.Http;

namespace VelbeVik.Services.Pis
{
    using SubProductAttributeInfo = DRAVEVIO.DRASALIN.CommunicationModel.Model.PisProducts.SubProduct.AttributeInfo;
    using SubProductLinkInfo = DRAVEVIO.DRASALIN.CommunicationModel.Model.PisProducts.SubProduct.LinkInfo;
    using SubProductPrice = DRAVEVIO.DRASALIN.CommunicationModel.Model.PisProducts.SubProduct.PriceValue;
    using SubProductSearchResult = DRAVEVIO.DRASALIN.CommunicationModel.Model.PisProducts.SubProduct.SearchResult;
    public interface IPisService
    {
        Task<SubProduct> GetSubProductAsync(string id);

        Task<SubProduct> GetSubProductAsync(string id, CancellationToken ct);

        /// <summary>
        /// page is a nullable DataPage with no default value, so callers must always pass it, even
        /// when it is null.
        /// </summary>
        Task<SubProductSearchResult> SearchSubProductsAsync(
            string productCid,
            SubProductFilter filter,
            DataPage? page);

        Task<SubProductSearchResult> SearchSubProductsAsync(
            string productCid,
            SubProductFilter filter,
            DataPage? page,
            CancellationToken ct);

        Task<IEnumerable<SubProductAttributeInfo>> GetAttribsForProductAsync(
            string productCid);

        Task<IEnumerable<SubProductAttributeInfo>> GetAttribsForProductAsync(
            string productCid,
            CancellationToken ct);

        Task<IEnumerable<string>> GetAttribValuesAsync(
            string productCid,
            string attribCode);

        Task<IEnumerable<string>> GetAttribValuesAsync(
            string productCid,
            string attribCode,
            CancellationToken ct);

        /// <summary>
        /// resultNumber is passed with the product CID; this contract sets no range for it.
        /// </summary>
        Task<IEnumerable<SubProductLinkInfo>> GetLinksAsync(
            string productCid,
            int resultNumber);

        Task<IEnumerable<SubProductLinkInfo>> GetLinksAsync(
            string productCid,
            int resultNumber,
            CancellationToken ct);

        /// <summary>
        /// The call without a token is named GetSubProductPrice, without the Async suffix, while
        /// the cancellable form is GetSubProductPriceAsync. Both return
        /// Task&lt;SubProductPrice&gt;.
        /// </summary>
        Task<SubProductPrice> GetSubProductPrice(
            string id,
            string countryCode,
            string languageCode);

        Task<SubProductPrice> GetSubProductPriceAsync(
            string id,
            string countryCode,
            string languageCode,
            CancellationToken ct);

        /// <summary>
        /// The barcode lookup exists only in a cancellable form, and, like the price calls, it
        /// takes country and language codes.
        /// </summary>
        Task<SubProduct> GetSubProductByBarcode(string barcode, string countryCode, string languageCode, CancellationToken ct);

    }
}

/*
 * Wraps another IPisService and passes every call on with the same arguments, through one helper,
 * Call. If the inner call throws anything but a cancellation, the helper shows the popup message
 * given at construction and returns the result type's default value: null for every result type
 * here. Cancellation exceptions are rethrown unchanged, so cancelled requests show no popup. The
 * popup manager is resolved only when an error occurs.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using VelbeVik.Services.Pis;
using VelbeVik.Services.Utilities.Http;
using VelbeVik.Services.Utilities.Messaging;

namespace VelbeVik.VmServices.Pis
{
    /// <summary>
    /// Wraps a PIS service: a failing call shows the given message to the user and returns null
    /// (or the type's default) instead of throwing. Cancellation is passed on.
    /// </summary>
    public class PisServiceErrorDisplayDecorator : IPisService
    {
        private readonly IPisService _pisService;
        /// <summary>
        /// The same message is shown for every failing method, whatever the error.
        /// </summary>
        private readonly PopupMessage _errorMessage;

        public PisServiceErrorDisplayDecorator(IPisService pisService, PopupMessage errorMessage)
        {
            _pisService = pisService;
            _errorMessage = errorMessage;
        }

        private async Task<T> Call<T>(Func<Task<T>> call)
        {
            // call() runs inside the try, so an exception thrown while the inner method starts is
            // caught the same way as one from its awaited task.
            try
            {
                return await call();
            }
            catch (OperationCanceledException)
            {
                // TaskCanceledException derives from OperationCanceledException, so cancelled HTTP
                // requests are rethrown here too.
                throw;
            }
            catch (Exception)
            {
                // The failing call returns only after the alert's task completes, and the
                // exception itself is not shown or kept.
                await Resolver.Resolve<IPopupManager>().DisplayAlert(_errorMessage);
                // Callers must check for null: a failed list call gives null, not an empty
                // sequence.
                return default(T);
            }
        }

        /// <summary>
        /// Each overload without a token calls the inner overload without a token, except the
        /// barcode lookup, which goes through its token overload.
        /// </summary>
        public Task<SubProduct> GetSubProductAsync(string id) => Call(() => _pisService.GetSubProductAsync(id));

        public Task<SubProduct> GetSubProductAsync(string id, CancellationToken ct) => Call(() => _pisService.GetSubProductAsync(id, ct));

        public Task<SubProductSearchResult> SearchSubProductsAsync(string productCid, SubProductFilter filter, DataPage? page) =>
            Call(() => _pisService.SearchSubProductsAsync(productCid, filter, page));

        public Task<SubProductSearchResult> SearchSubProductsAsync(string productCid, SubProductFilter filter, DataPage? page, CancellationToken ct) =>
            Call(() => _pisService.SearchSubProductsAsync(productCid, filter, page, ct));

        public Task<IEnumerable<SubProductAttributeInfo>> GetAttribsForProductAsync(string productCid) =>
            Call(() => _pisService.GetAttribsForProductAsync(productCid));

        public Task<IEnumerable<SubProductAttributeInfo>> GetAttribsForProductAsync(string productCid, CancellationToken ct) =>
            Call(() => _pisService.GetAttribsForProductAsync(productCid, ct));

        public Task<IEnumerable<string>> GetAttribValuesAsync(string productCid, string attribCode) =>
            Call(() => _pisService.GetAttribValuesAsync(productCid, attribCode));

        public Task<IEnumerable<string>> GetAttribValuesAsync(string productCid, string attribCode, CancellationToken ct) =>
            Call(() => _pisService.GetAttribValuesAsync(productCid, attribCode, ct));

        public Task<IEnumerable<SubProductLinkInfo>> GetLinksAsync(string productCid, int resultNumber) =>
            Call(() => _pisService.GetLinksAsync(productCid, resultNumber));

        public Task<IEnumerable<SubProductLinkInfo>> GetLinksAsync(string productCid, int resultNumber, CancellationToken ct) =>
            Call(() => _pisService.GetLinksAsync(productCid, resultNumber, ct));

        public Task<SubProductPrice> GetSubProductPrice(string id, string countryCode, string languageCode) =>
            Call(() => _pisService.GetSubProductPrice(id, countryCode, languageCode));

        public Task<SubProductPrice> GetSubProductPriceAsync(string id, string countryCode, string languageCode, CancellationToken ct) =>
            Call(() => _pisService.GetSubProductPriceAsync(id, countryCode, languageCode, ct));

        public Task<SubProduct> GetSubProductByBarcode(string barcode, string countryCode, string languageCode) =>
            GetSubProductByBarcode(barcode, countryCode, languageCode, CancellationToken.None);

        public Task<SubProduct> GetSubProductByBarcode(string barcode, string countryCode, string languageCode, CancellationToken ct) =>
            Call(() => _pisService.GetSubProductByBarcode(barcode, countryCode, languageCode, ct));
    }
}

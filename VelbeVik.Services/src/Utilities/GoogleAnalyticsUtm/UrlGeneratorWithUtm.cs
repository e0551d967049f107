/*
 * Decorates another IUrlGenerator, adding Google Analytics UTM query parameters to shareable
 * links. Almost every member forwards to the wrapped generator unchanged, and setters and state
 * switches also land there, so this class keeps no state beyond that reference. Only
 * GetSubProductShareLink and GetLink add tagging. Both build the same fixed Utm and pass the link
 * to GenerateLinkWithUtm, which rebuilds the query so the existing parameters come first and the
 * utm_ parameters follow.
 */
using System;
using System.Collections.Generic;
using DRAVEVIO.DRASALIN.Common.Enums;
using DRAVEVIO.DRASALIN.Common.Helper;
using DRAVEVIO.DRASALIN.CommunicationModel.Model;
using VelbeVik.Services.Document;
using VelbeVik.Services.Download;
using VelbeVik.Services.Utilities.Http;
using VelbeVik.Services.Utilities.Url;

namespace VelbeVik.Services.Utilities.GoogleAnalyticsUtm
{
    public class UrlGeneratorWithUtm : IUrlGenerator
    {
        /// <summary>
        /// This is the generator every call is forwarded to. It is assigned once in the constructor
        /// and never replaced.
        /// </summary>
        private readonly IUrlGenerator _urlGenerator;

        public UrlGeneratorWithUtm(IUrlGenerator urlGenerator)
        {
            // The wrapped generator is stored without a null check, so a null argument would only
            // surface on the first forwarded call.
            _urlGenerator = urlGenerator;
        }
        /// <summary>
        /// Properties are read through on every access rather than copied, so they follow later
        /// changes inside the wrapped generator.
        /// </summary>
        public string DirectServerUrl => _urlGenerator.DirectServerUrl;

        public string BaseUrl => _urlGenerator.BaseUrl;

        public string DravevioLibraryUrlSigningUrl => _urlGenerator.DravevioLibraryUrlSigningUrl;

        public ServerTypeEnum CurrentServer => _urlGenerator.CurrentServer;

        public string CdnTestUrl => _urlGenerator.CdnTestUrl;

        /// <summary>
        /// Content, model and size URLs are returned exactly as the wrapped generator builds them,
        /// with no utm_ parameters.
        /// </summary>
        public string GetContentUrl(string endpoint)
        {
            return _urlGenerator.GetContentUrl(endpoint);
        }

        public string GetUrl(Type modelType)
        {
            return _urlGenerator.GetUrl(modelType);
        }

        public string GetSizeCalculationUrl()
        {
            return _urlGenerator.GetSizeCalculationUrl();
        }

        /// <summary>
        /// Portfolio URLs pass their arguments through as given, so any checking of ids or codes is
        /// up to the wrapped generator.
        /// </summary>
        public string GetPortfoliosUploadUrl()
        {
            return _urlGenerator.GetPortfoliosUploadUrl();
        }

        public string GetPortfoliosDeleteDocumentUrl(string portfolioId, string documentId, string documentPartId)
        {
            return _urlGenerator.GetPortfoliosDeleteDocumentUrl(portfolioId, documentId, documentPartId);
        }

        public string GetPortfoliosAddDocumentUrl(string portfolioId, string documentId, string countryCode, string languageCode,
            string businessStream, string documentPartId)
        {
            return _urlGenerator.GetPortfoliosAddDocumentUrl(portfolioId, documentId, countryCode, languageCode, businessStream,
                documentPartId);
        }

        public string GetPortfoliosGetUrl()
        {
            return _urlGenerator.GetPortfoliosGetUrl();
        }

        public string GetPortfoliosDownloadUrl()
        {
            return _urlGenerator.GetPortfoliosDownloadUrl();
        }

        public string GetErrorTracingUrl()
        {
            return _urlGenerator.GetErrorTracingUrl();
        }

        public string GetDownloadStatUrl()
        {
            return _urlGenerator.GetDownloadStatUrl();
        }

        /// <summary>
        /// The isChinese flag is forwarded untouched. This class makes no choice of its own between
        /// the policy variants.
        /// </summary>
        public string GetPrivatePolicyUrl(bool isChinese)
        {
            return _urlGenerator.GetPrivatePolicyUrl(isChinese);
        }

        /// <summary>
        /// Image and news URLs are untagged, and their version numbers, including a null version,
        /// go straight through.
        /// </summary>
        public string GetImageListUrl(int? versionIdOnServer)
        {
            return _urlGenerator.GetImageListUrl(versionIdOnServer);
        }

        public string GetImageItemDownloadUrl(int subVersionId, string connectImageId)
        {
            return _urlGenerator.GetImageItemDownloadUrl(subVersionId, connectImageId);
        }

        public string GetNewsListUrl(int versionIdOnServer)
        {
            return _urlGenerator.GetNewsListUrl(versionIdOnServer);
        }

        public string GetNewsPackageUrl(int versionIdOnServer)
        {
            return _urlGenerator.GetNewsPackageUrl(versionIdOnServer);
        }

        public string GetVersionCompareUrl()
        {
            return _urlGenerator.GetVersionCompareUrl();
        }

        public string GetBackendVersionUrl(ServerTypeEnum serverType)
        {
            return _urlGenerator.GetBackendVersionUrl(serverType);
        }

        /// <summary>
        /// Stores nothing here: the version goes to the wrapped generator.
        /// </summary>
        public void SetDataVersion(int? dataVersionId)
        {
            _urlGenerator.SetDataVersion(dataVersionId);
        }

        /// <summary>
        /// Document-change and cache URLs are returned without tagging. The relative/absolute
        /// choice is made by the wrapped generator from getRelativeUrl.
        /// </summary>
        public string GetDocumentChangesUrl(int currentDocumentUpdateId, int updIdForCache)
        {
            return _urlGenerator.GetDocumentChangesUrl(currentDocumentUpdateId, updIdForCache);
        }

        public string GetDocumentFromDravevioLibraryByIdUrl(string documentId)
        {
            return _urlGenerator.GetDocumentFromDravevioLibraryByIdUrl(documentId);
        }

        public string GetDocumentChangesParamsForCacheUrl(int currentDocumentUpdateId, bool getRelativeUrl)
        {
            return _urlGenerator.GetDocumentChangesParamsForCacheUrl(currentDocumentUpdateId, getRelativeUrl);
        }

        public string GetDocumentsContentIdsRelativeUrl()
        {
            return _urlGenerator.GetDocumentsContentIdsRelativeUrl();
        }

        public string GetChangedDocumentsInfoUrl()
        {
            return _urlGenerator.GetChangedDocumentsInfoUrl();
        }

        /// <summary>
        /// Download URLs stay untagged, so the link given in is handed back only as the wrapped
        /// generator rewrites it.
        /// </summary>
        public string GetDocumentDownloadUrlInChina(string dravevioLibDocumentUrl)
        {
            return _urlGenerator.GetDocumentDownloadUrlInChina(dravevioLibDocumentUrl);
        }

        public string GetImagesSingleZipUrl()
        {
            return _urlGenerator.GetImagesSingleZipUrl();
        }

        /// <summary>
        /// The sub-product lookup URLs below are returned untagged. Only GetSubProductShareLink,
        /// further down, adds UTM parameters for sub-products.
        /// </summary>
        public string GetSubProductSingleRelativeUrl(string subProductId)
        {
            return _urlGenerator.GetSubProductSingleRelativeUrl(subProductId);
        }

        public string GetSubProductOffersRelativeUrl(string subProductId)
        {
            return _urlGenerator.GetSubProductOffersRelativeUrl(subProductId);
        }

        public string GetSubProductListRelativeUrl(string parentCid)
        {
            return _urlGenerator.GetSubProductListRelativeUrl(parentCid);
        }

        /// <summary>
        /// The nullable page is forwarded as is, so a null page means whatever the wrapped
        /// generator makes of it.
        /// </summary>
        public string GetSubProductListPagedAbsoluteUrl(string parentCid, DataPage? page)
        {
            return _urlGenerator.GetSubProductListPagedAbsoluteUrl(parentCid, page);
        }

        public string GetSubProductsAttribsRelativeUrl(string parentCid)
        {
            return _urlGenerator.GetSubProductsAttribsRelativeUrl(parentCid);
        }

        public string GetSubProductAttribValuesRelativeUrl(string parentCid, string attribCode)
        {
            return _urlGenerator.GetSubProductAttribValuesRelativeUrl(parentCid, attribCode);
        }

        public string GetSubProductLinksRelativeUrl(string parentCid, DataPage? page)
        {
            return _urlGenerator.GetSubProductLinksRelativeUrl(parentCid, page);
        }

        public string GetPisSearcherRelativeUrl(string keyWord, DataPage? page)
        {
            return _urlGenerator.GetPisSearcherRelativeUrl(keyWord, page);
        }

        public string GetSubProductPriceRelativeUrl(string id, string countryCode, string languageCode)
        {
            return _urlGenerator.GetSubProductPriceRelativeUrl(id, countryCode, languageCode);
        }

        public string GetSubProductByBarcodeAbsoluteUrl()
        {
            return _urlGenerator.GetSubProductByBarcodeAbsoluteUrl();
        }

        /// <summary>
        /// Partner and city lookups pass location and distance arguments unchanged. The optional
        /// distance keeps its null default when omitted.
        /// </summary>
        public string GetCitiesByCountryRelativeUrl(string productCid)
        {
            return _urlGenerator.GetCitiesByCountryRelativeUrl(productCid);
        }

        public string GetPartnersByCountryRelativeUrl()
        {
            return _urlGenerator.GetPartnersByCountryRelativeUrl();
        }

        public string GetPartnersByCityRelativeUrl(string productCid, string city)
        {
            return _urlGenerator.GetPartnersByCityRelativeUrl(productCid, city);
        }

        public string GetPriceListExcelUrl()
        {
            return _urlGenerator.GetPriceListExcelUrl();
        }

        public string GetPartnersByLocationRelativeUrl(string productCid, GeoCoordinates location, double? distanceKm = null)
        {
            return _urlGenerator.GetPartnersByLocationRelativeUrl(productCid, location, distanceKm);
        }

        public string GetPartnersByCountryRelativeUrl(string productCid, GeoCoordinates location)
        {
            return _urlGenerator.GetPartnersByCountryRelativeUrl(productCid, location);
        }

        /// <summary>
        /// Training registration URLs are not tagged.
        /// </summary>
        public string GetRegisterToTrainingAbsoluteUrl(string trainingId)
        {
            return _urlGenerator.GetRegisterToTrainingAbsoluteUrl(trainingId);
        }

        public string GetUnRegisterFromTrainingAbsoluteUrl(string trainingId)
        {
            return _urlGenerator.GetUnRegisterFromTrainingAbsoluteUrl(trainingId);
        }

        public string GetAhEventUpdatingUrl(long? timestamp)
        {
            return _urlGenerator.GetAhEventUpdatingUrl(timestamp);
        }

        /// <summary>
        /// The snapshot version is kept by the wrapped generator, not here.
        /// </summary>
        public void SetSnapshotVersion(int documentSnapshotVersion)
        {
            _urlGenerator.SetSnapshotVersion(documentSnapshotVersion);
        }

        public string GetConfigureProductAbsolutePath(string id, string countryCode, string languageCode)
        {
            return _urlGenerator.GetConfigureProductAbsolutePath(id, countryCode, languageCode);
        }

        public string GetLoginDataSourceUrl()
        {
            return _urlGenerator.GetLoginDataSourceUrl();
        }

        /// <summary>
        /// The base-server refresh happens inside the wrapped generator. The BaseUrl and
        /// DirectServerUrl read through above follow whatever it sets.
        /// </summary>
        public void UpdateBaseServerFromSettings()
        {
            _urlGenerator.UpdateBaseServerFromSettings();
        }

        public string GetFeedbackUploadUrl()
        {
            return _urlGenerator.GetFeedbackUploadUrl();
        }

        public string GetServiceDeskTicketUploadUrl()
        {
            return _urlGenerator.GetServiceDeskTicketUploadUrl();
        }

        public string GetDocumentDownloadUrl(DocumentItem docForDownload)
        {
            return _urlGenerator.GetDocumentDownloadUrl(docForDownload);
        }

        public string GetDocumentThumbnailUrl(string documentId)
        {
            return _urlGenerator.GetDocumentThumbnailUrl(documentId);
        }

        public string GetAppRegistrationUrl()
        {
            return _urlGenerator.GetAppRegistrationUrl();
        }

        public string GetStoredDocumentsUpdateUrl()
        {
            return _urlGenerator.GetStoredDocumentsUpdateUrl();
        }

        /// <summary>
        /// Fallback CDN switching changes only the wrapped generator's state. This decorator has no
        /// flag of its own.
        /// </summary>
        public void ActivateFallBackCdn()
        {
            _urlGenerator.ActivateFallBackCdn();
        }

        public void DeactivateFallBackCdn()
        {
            _urlGenerator.DeactivateFallBackCdn();
        }

        /// <summary>
        /// Account URLs for profile, login, logout and token refresh are forwarded without tagging.
        /// </summary>
        public string GetUserProfileUrl()
        {
            return _urlGenerator.GetUserProfileUrl();
        }

        public string GetLoginUrl()
        {
            return _urlGenerator.GetLoginUrl();
        }

        public string GetLogoutUrl()
        {
            return _urlGenerator.GetLogoutUrl();
        }

        public string GetRefreshTokenRelativeUrl()
        {
            return _urlGenerator.GetRefreshTokenRelativeUrl();
        }

        public void SetLabelsVersion(long labelsVersion)
        {
            _urlGenerator.SetLabelsVersion(labelsVersion);
        }

        /// <summary>
        /// The value is read back from the wrapped generator, so it reflects a SetLabelsVersion
        /// made through either object.
        /// </summary>
        public long GetLabelsVersion()
        {
            return _urlGenerator.GetLabelsVersion();
        }

        /// <summary>
        /// The part-number list is forwarded as the same list reference.
        /// </summary>
        public string GetEFinderSearchUrl(IList<string> partNumbers)
        {
            return _urlGenerator.GetEFinderSearchUrl(partNumbers);
        }

        public string GetEFinderConfigUrl()
        {
            return _urlGenerator.GetEFinderConfigUrl();
        }

        public string GetSubProductShareLink(string subProductId)
        {
            // These are the same three fixed values GetLink uses, so shared sub-product links and
            // general links carry identical UTM tags.
            var utm = new Utm
            {
                Campaign = Campaign.ProductInfoSystem,
                Medium = Medium.Textlink,
                Source = Source.VelbeVik
            };
            return GenerateLinkWithUtm(_urlGenerator.GetSubProductShareLink(subProductId), utm);
        }

        /// <summary>
        /// CreatePath's result is untagged. GetLink is the member that tags an arbitrary link.
        /// </summary>
        public string CreatePath(string path, UrlType urlType)
        {
            return _urlGenerator.CreatePath(path, urlType);
        }

        public string GetLink(string link)
        {
            var utm = new Utm
            {
                Campaign = Campaign.ProductInfoSystem,
                Medium = Medium.Textlink,
                Source = Source.VelbeVik
            };
            return GenerateLinkWithUtm(link, utm);
        }

        private static string GenerateLinkWithUtm(string link, Utm utm)
        {
            // UriBuilder parses the link. A null link throws, and a link with no scheme is taken
            // as http.
            var uriBuilder = new UriBuilder(link);
            var uriQuery = uriBuilder.Query;
            var uri = uriBuilder.Uri.AbsoluteUri;
            if (!string.IsNullOrEmpty(uriQuery))
            {
                uri = uriBuilder.Uri.AbsoluteUri.Replace(uriQuery, "");
                uriQuery = uriBuilder.Query.Replace("?", "") + "&";
            }

            // Each value is the text GetDescription returns for the enum member, appended as
            // given.
            return uri + "?" + uriQuery
                   + "utm_source=" + utm.Source.GetDescription()
                   + "&utm_medium=" + utm.Medium.GetDescription()
                   + "&utm_campaign=" + utm.Campaign.GetDescription();
        }

        public string GetSubProductMirakleStoreAvabilityRelativeUrl()
        {
            return _urlGenerator.GetSubProductMirakleStoreAvabilityRelativeUrl();
        }
    }
}

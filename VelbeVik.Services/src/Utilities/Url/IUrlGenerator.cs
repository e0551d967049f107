/*
 * Declares the contract for producing the server addresses the app requests, covering content,
 * documents, images, news, sub-products, partners, trainings, login and uploads. Its members fall
 * into three groups: read-only properties describing the server, methods returning URL strings,
 * and void methods that store a version, switch the fallback CDN on or off, or reload the base
 * server from settings. Those void methods return nothing, so any effect they have can only show
 * up through later calls on the same instance.
 */
using System;
using System.Collections.Generic;
using VelbeVik.Services.Document;
using VelbeVik.Services.Download;
using VelbeVik.Services.Utilities.Http;
using DRAVEVIO.DRASALIN.Common.Enums;
using DRAVEVIO.DRASALIN.CommunicationModel.Model;

namespace VelbeVik.Services.Utilities.Url
{
    public interface IUrlGenerator
    {
        string DirectServerUrl { get; }

        string BaseUrl { get; }

        string DravevioLibraryUrlSigningUrl { get; }

        /// <summary>
        /// GetBackendVersionUrl takes its own ServerTypeEnum argument, so a caller can ask about a
        /// server other than the one reported here.
        /// </summary>
        ServerTypeEnum CurrentServer { get; }

        string CdnTestUrl { get; }

        string GetContentUrl(string endpoint);

        string GetUrl(Type modelType);

        string GetSizeCalculationUrl();

        string GetPortfoliosUploadUrl();

        string GetPortfoliosDeleteDocumentUrl(string portfolioId, string documentId, string documentPartId);

        string GetPortfoliosAddDocumentUrl(string portfolioId, string documentId, string countryCode, string languageCode, string businessStream, string documentPartId);

        string GetPortfoliosGetUrl();

        string GetPortfoliosDownloadUrl();

        string GetErrorTracingUrl();

        string GetDownloadStatUrl();

        string GetPrivatePolicyUrl(bool isChinese);

        /// <summary>
        /// Only the image list takes a nullable version. The news methods require a plain int.
        /// </summary>
        string GetImageListUrl(int? versionIdOnServer);

        string GetImageItemDownloadUrl(int subVersionId, string connectImageId);

        string GetNewsListUrl(int versionIdOnServer);

        string GetNewsPackageUrl(int versionIdOnServer);

        string GetVersionCompareUrl();

        string GetBackendVersionUrl(ServerTypeEnum serverType);

        /// <summary>
        /// The signature allows a null or empty list, and the contract does not define the result
        /// for either case.
        /// </summary>
        string GetEFinderSearchUrl(IList<string> partNumbers);

        string GetEFinderConfigUrl();

        /// <summary>
        /// Accepts null, unlike SetSnapshotVersion (int) and SetLabelsVersion (long).
        /// </summary>
        void SetDataVersion(int? dataVersionId);

        string GetDocumentChangesUrl(int currentDocumentUpdateId, int updIdForCache);

        string GetDocumentFromDravevioLibraryByIdUrl(string documentId);

        /// <summary>
        /// The getRelativeUrl flag lets this one method return either form. Most other members fix
        /// the form in their name.
        /// </summary>
        string GetDocumentChangesParamsForCacheUrl(int currentDocumentUpdateId, bool getRelativeUrl);

        string GetDocumentsContentIdsRelativeUrl();

        string GetChangedDocumentsInfoUrl();

        string GetDocumentDownloadUrlInChina(string dravevioLibDocumentUrl);

        string GetImagesSingleZipUrl();

        string GetSubProductSingleRelativeUrl(string subProductId);

        string GetSubProductOffersRelativeUrl(string subProductId);

        string GetSubProductMirakleStoreAvabilityRelativeUrl();

        string GetSubProductListRelativeUrl(string parentCid);

        /// <summary>
        /// page may be null even though the name says paged.
        /// </summary>
        string GetSubProductListPagedAbsoluteUrl(string parentCid, DataPage? page);

        string GetSubProductsAttribsRelativeUrl(string parentCid);

        string GetSubProductAttribValuesRelativeUrl(string parentCid, string attribCode);

        string GetSubProductLinksRelativeUrl(string parentCid, DataPage? page);

        string GetPisSearcherRelativeUrl(string keyWord, DataPage? page);

        string GetSubProductPriceRelativeUrl(string id, string countryCode, string languageCode);

        string GetSubProductByBarcodeAbsoluteUrl();

        string GetCitiesByCountryRelativeUrl(string productCid);

        string GetPartnersByCountryRelativeUrl();

        string GetPartnersByCityRelativeUrl(string productCid, string city);

        /// <summary>
        /// The default for distanceKm is compiled into each call site, so changing it requires
        /// rebuilding callers that rely on it.
        /// </summary>
        string GetPartnersByLocationRelativeUrl(string productCid, GeoCoordinates location, double? distanceKm = null);

        /// <summary>
        /// This overloads the parameterless GetPartnersByCountryRelativeUrl, and C# picks between
        /// the two by the arguments given.
        /// </summary>
        string GetPartnersByCountryRelativeUrl(string productCid, GeoCoordinates location);

        string GetRegisterToTrainingAbsoluteUrl(string trainingId);

        string GetUnRegisterFromTrainingAbsoluteUrl(string trainingId);

        string GetAhEventUpdatingUrl(long? timestamp);

        void SetSnapshotVersion(int documentSnapshotVersion);

        string GetConfigureProductAbsolutePath(string id, string countryCode, string languageCode);

        string GetLoginDataSourceUrl();

        void UpdateBaseServerFromSettings();

        string GetFeedbackUploadUrl();

        string GetPriceListExcelUrl();

        string GetServiceDeskTicketUploadUrl();

        string GetDocumentDownloadUrl(DocumentItem docForDownload);

        string GetDocumentThumbnailUrl(string documentId);

        string GetAppRegistrationUrl();

        string GetStoredDocumentsUpdateUrl();

        /// <summary>
        /// Activate and Deactivate are a pair, and neither reports the current state.
        /// </summary>
        void ActivateFallBackCdn();

        void DeactivateFallBackCdn();

        string GetUserProfileUrl();

        string GetLoginUrl();

        string GetLogoutUrl();

        string GetRefreshTokenRelativeUrl();

        /// <summary>
        /// Labels are the only version stored here that also has a getter, and it is typed long
        /// rather than int.
        /// </summary>
        void SetLabelsVersion(long labelsVersion);

        long GetLabelsVersion();

        string GetSubProductShareLink(string subProductId);

        /// <summary>
        /// Unlike the fixed-purpose getters, this builds a URL from a caller-supplied path together
        /// with a UrlType.
        /// </summary>
        string CreatePath( string path, UrlType urlType );
        
        string GetLink( string link );
    }
}

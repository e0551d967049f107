/*
 * Builds the endpoint URLs the app calls, from the server type chosen in user settings plus the
 * current country, language, business stream and version values. The constructor resolves its
 * services and calls UpdateBaseServerFromSettings. That call caches a direct server URL and a CDN
 * base URL, taken from stored CDN and server lists or from fallback constants. Most methods join
 * BaseUrl (CDN) or DirectServerUrl (direct server) to a path and then fill tokens through
 * ReplacePlaceholders. That step reads settings live and uses the version values stored by the Set
 * methods. ActivateFallBackCdn and DeactivateFallBackCdn switch the production base to another CDN
 * entry. Several methods return host-less paths that callers combine themselves, for example
 * through CreatePath.
 */
using AppConfigurationKeys = DRAVEVIO.DRASALIN.Common.Enums.AppConfigKey;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using DRAVEVIO.DRASALIN.CommunicationModel.Model;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.ClientSettings;
using VelbeVik.Services.Document;
using VelbeVik.Services.Download;
using VelbeVik.Services.Interfaces;
using VelbeVik.Services.Language;
using VelbeVik.Services.Network;
using VelbeVik.Services.Portfolio;
using VelbeVik.Services.StartupAndConfig;
using VelbeVik.Services.Utilities.Http;
using DRAVEVIO.DRASALIN.Common.Enums;
using DRAVEVIO.DRASALIN.Common.Utilities;

namespace VelbeVik.Services.Utilities.Url
{
    /// <summary>
    /// Base URLs are cached until UpdateBaseServerFromSettings runs again, while placeholder values
    /// are read from settings on every call.
    /// </summary>
    public class UrlGenerator : IUrlGenerator
    {
        private readonly IUnitOfWorkFactory _unitOfWorkFactory;
        private readonly IUserCurrentSettings _userCurrentSettings;

        private readonly IAppRuntimeInformation _appRuntimeInformation;

        private readonly INetworkManager _networkManager;
        private readonly ICountryLanguageService _countryLanguageService;
        /// <summary>
        /// Assigned only in SetServersSource; DirectServerUrl returns it for production and for any
        /// server type other than Stage or Test.
        /// </summary>
        private string _directServerUrl;
        /// <summary>
        /// CDN base picked in SetServersSource; BaseUrl returns it for production when no fallback
        /// CDN is active.
        /// </summary>
        private string _baseUrl;

        /// <summary>
        /// Both CDN defaults come from constants and are overwritten only when the stored CDN list
        /// holds a Chinese or Global entry, so a later lookup with no such entry keeps the last
        /// value found.
        /// </summary>
        private string ChinaCdnUrl = Urls.ChineseCdnUrl;
        private string GlobalCdnUrl = Urls.GlobalCdnUrl;
        private readonly string _stageBaseUrl = Urls.StageCdnUrl;
        private readonly string _testBaseUrl = Urls.Test;
        /// <summary>
        /// Null makes {version} an empty string, e.g. "{version}/content_documents/{language}"
        /// becomes "/content_documents/en".
        /// </summary>
        private int? _dataVersion;
        /// <summary>
        /// Both version fields start at 0 and only feed the {snapshotVersion} and {labelsVersion}
        /// tokens.
        /// </summary>
        private int _snapshotVersion;
        private long _labelsVersion;
        /// <summary>
        /// Slots: library base, document id, ISO language code, URL-encoded document part id.
        /// </summary>
        private const string DocumentDownloadUrlFormat = "{0}?DocumentID={1}&LanguageCode={2}&DocumentPartId={3}&Action=LaunchDirect";

        private readonly string DocumentDownloadBaseUrl = Urls.DravevioLibraryBaseUrl;

        private readonly string SubProductShareUrlPrefix = Urls.DravevioProductsUrl;

        private const string RefreshTokenRelativeUrl = "login/refresh_token";
        private const string FeedbackUploadUrl = "tickets/feedback";
        private const string ServiceDeskTicketUploadUrl = "tickets/serviceDesk";
        private const string AppRegistrationUrl = "notifications/register";
        private const string LoginDataSourceUrl = "notifications/getInfo";
        private const string StoredDocumentsUpdateUrl = "notifications/storedDocuments";
        
        private const string UserProfileUrl = "user/profile";
        private const string ErrorTrackingAdderrors = "errorTracking/addErrors";
        private const string DownloadStatAddStats = "downloadStat/addstats";
        private const string VersionCompare = "version/compare";
        private const string BackendVersion = "platformversion/backend";
        private const string DocumentUpdates = "document_updates";
        private const string EFinderSearch = "efinder/search";
        private const string SizeCalculation = "SizeCalculation/calculate";
        /// <summary>
        /// When not null this overrides _baseUrl for production and unknown server types, both in
        /// BaseUrl and in GetBackendVersionUrl. ActivateFallBackCdn sets it, and
        /// DeactivateFallBackCdn clears it, as does a country change seen by SetServersSource.
        /// </summary>
        private string _fallBackCdnUrl;
        /// <summary>
        /// The document id is put into this base by string.Format in
        /// GetDocumentFromDravevioLibraryByIdUrl without escaping.
        /// </summary>
        private readonly string DocumentFromDravevioLibraryByIdBase = "https://library.vendor.example/LibraryBasicWebServices/LibraryWebServicesLightweight.svc/GetDocumentsFromLibraryByIdentities/";
        private const string DocumentFromDravevioLibraryByIdUrlFormat = "{0}?documentID={1}";

        /// <summary>
        /// Country seen at the last SetServersSource run, used to spot a country change.
        /// </summary>
        private string _previousCountryCode;
        /// <summary>
        /// Settings and the unit-of-work factory must be resolved before
        /// UpdateBaseServerFromSettings, because SetServersSource reads both.
        /// </summary>
        public UrlGenerator()
        {

            _userCurrentSettings = DRAVEVIO.DRASALIN.Common.Utilities.Resolver.Resolver.Resolve<IUserCurrentSettings>();
            _unitOfWorkFactory = DRAVEVIO.DRASALIN.Common.Utilities.Resolver.Resolver.Resolve<IUnitOfWorkFactory>();
            _appRuntimeInformation = DRAVEVIO.DRASALIN.Common.Utilities.Resolver.Resolver.Resolve<IAppRuntimeInformation>();
            _networkManager = DRAVEVIO.DRASALIN.Common.Utilities.Resolver.Resolver.Resolve<INetworkManager>();
            _countryLanguageService = DRAVEVIO.DRASALIN.Common.Utilities.Resolver.Resolver.Resolve<ICountryLanguageService>();
            UpdateBaseServerFromSettings();
        }

        public string DravevioLibraryUrlSigningUrl
        {
            get
            {
                return BaseUrl + "documents/getSignedUrl";
            }
        }

        /// <summary>
        /// Gets the base url depending on server selection that user made on settings
        /// </summary>
        public string DirectServerUrl
        {
            get
            {
                // Stage and Test return fixed constants whatever the stored server source is;
                // production and any other enum value use the cached direct server.
                switch (CurrentServer)
                {
                    case ServerTypeEnum.Production:
                        return _directServerUrl;
                    case ServerTypeEnum.Stage:
                        return Urls.Stage;
                    case ServerTypeEnum.Test:
                        return Urls.Test;
                }

                return _directServerUrl;
            }
        }

        /// <summary>
        /// Gets the base url depending on server selection that user made on settings
        /// </summary>
        public string BaseUrl
        {
            get
            {
                // For production the active fallback CDN wins over the cached base; Stage and Test
                // ignore both.
                switch (CurrentServer)
                {
                    case ServerTypeEnum.Production:
                        return _fallBackCdnUrl ?? _baseUrl;
                    case ServerTypeEnum.Stage:
                        return _stageBaseUrl;
                    case ServerTypeEnum.Test:
                        return _testBaseUrl;
                }

                return _fallBackCdnUrl ?? _baseUrl;
            }
        }

        /// <summary>
        /// Unlike GetContentUrl, this does not append "/true" to the languages endpoint.
        /// </summary>
        public string CdnTestUrl
        {
            get
            {
                return BaseUrl + "languages";
            }
        }

        /// <summary>
        /// Gets the  current server type
        /// </summary>
        public ServerTypeEnum CurrentServer
        {
            get { return _userCurrentSettings.CurrentServer; }
        }
        /// <summary>
        /// Gets content url for downloading initial content.
        /// It is using CDN based on the country and language setting
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1057:StringUriOverloadsCallSystemUriOverloads", Justification = "<Pending>")]
        public string GetContentUrl(string endpoint)
        {
            // Countries and languages endpoints get an extra "/true" segment, e.g.
            // "rest/languages" becomes "rest/languages/true" before the base is added.
            if (endpoint.EndsWith("countries") || endpoint.EndsWith("languages"))
            {
                endpoint += "/true";
            }

            // Tokens are filled after the base is joined, so a token inside the base URL text
            // would be replaced too.
            var url = BaseUrl + endpoint;
            url = ReplacePlaceholders(url);

            return url;
        }

        /// <summary>
        /// It generates url by given ModelType.
        /// </summary>
        /// <param name="modelType">The model type.</param>
        public string GetUrl(Type modelType)
        {
            // The unit of work is disposed after the lookup; the stored endpoint for the model
            // type then goes through GetContentUrl, so BaseUrl and the "/true" rule apply.
            using (var unit = _unitOfWorkFactory.Create())
            {
                var repo = new TableSettingsRepository(unit);
                return GetContentUrl(repo.GetUrl(modelType));
            }
        }

        /// <summary>
        /// Get the absolute url for Size calculation
        /// </summary>
        public string GetSizeCalculationUrl()
        {
            return BaseUrl + SizeCalculation;
        }
        /// <summary>
        /// Gets the upload absolute url for the selected portfolio.
        /// </summary>
        public string GetPortfoliosUploadUrl()
        {
            // With country "de", language "en" and business stream 2, the tail becomes
            // ".../de-en/upsert4/2" on the direct server.
            var url = DirectServerUrl + "manage/synchronizeportfolio/" + UrlCountryAndLanguagePlaceholder + "/upsert4/{businessStream}";
            return ReplacePlaceholders(url);
        }

        public string GetPortfoliosDeleteDocumentUrl(string portfolioId, string documentId, string documentPartId)
        {
            // Ids are joined as given with no escaping, and ReplacePlaceholders still runs over
            // them.
            var url = DirectServerUrl + "manage/synchronizeportfolio/RemoveDoc/" + portfolioId + "/" + documentId + "/" + documentPartId;
            return ReplacePlaceholders(url);
        }

        public string GetPortfoliosAddDocumentUrl(string portfolioId, string documentId, string countryCode, string languageCode, string businessStream, string documentPartId)
        {
            var url = DirectServerUrl + "manage/synchronizeportfolio/AddDoc/" + portfolioId + "/" + documentId + "/" + countryCode + "/" + languageCode + "/" + businessStream + "/" + documentPartId;
            return ReplacePlaceholders(url);
        }

        public string GetPortfoliosGetUrl()
        {
            var url = DirectServerUrl + "manage/synchronizeportfolio/" + UrlCountryAndLanguagePlaceholder + "/get/{businessStream}";
            return ReplacePlaceholders(url);
        }

        public string GetDocumentFromDravevioLibraryByIdUrl(string documentId)
        {
            // The id is not escaped and no placeholders are replaced here.
            return string.Format(DocumentFromDravevioLibraryByIdUrlFormat, DocumentFromDravevioLibraryByIdBase, documentId);
        }

        /// <summary>
        /// Yields the literal token pair "{country}-{language}", filled later by
        /// ReplacePlaceholders.
        /// </summary>
        private static string UrlCountryAndLanguagePlaceholder
        {
            get => String.Format("{0}-{1}", "{country}", "{language}");
        }

        /// <summary>
        /// Gets the download absolute url for the selected portfolio.
        /// </summary>
        public string GetPortfoliosDownloadUrl()
        {
            // Unlike GetUrl, the stored URL is neither prefixed with BaseUrl nor passed through
            // GetContentUrl; only its tokens are replaced.
            using (var unit = _unitOfWorkFactory.Create())
            {
                var repo = new TableSettingsRepository(unit);
                var url = repo.GetUrl(typeof(Portfolio.Portfolio));
                return ReplacePlaceholders(url);
            }
        }

        public string GetLoginUrl()
        {
            // Segments are the lower-cased device runtime, the major version and the redirect URL,
            // with a trailing slash; runtime "Android" and version "3.12.0" give
            // ".../login_sts/start/android/3/<redirect>/".
            return DirectServerUrl + "login_sts/start/" + _appRuntimeInformation.DeviceRuntime.ToString().ToLowerInvariant() + "/" + GetMajorVersion() + "/" + _appRuntimeInformation.AppRedirectionUrl + "/";
        }

        private string GetMajorVersion()
        {
            // Takes the text before the first '.', e.g. "3.12.0" gives "3". A version string with
            // no '.' makes IndexOf return -1, and Substring then throws
            // ArgumentOutOfRangeException.
            return _networkManager.GetVersion().Substring(0, _networkManager.GetVersion().IndexOf(".", StringComparison.CurrentCultureIgnoreCase));
        }

        public string GetLogoutUrl()
        {
            return DirectServerUrl + "login_sts/logout/" + _appRuntimeInformation.DeviceRuntime.ToString().ToLowerInvariant() + "/" + GetMajorVersion() + "/" + _appRuntimeInformation.AppRedirectionUrl + "/";
        }

        public string GetRefreshTokenRelativeUrl()
        {
            return DirectServerUrl + RefreshTokenRelativeUrl;
        }

        public string GetErrorTracingUrl()
        {
            return BaseUrl + ErrorTrackingAdderrors;
        }

        public string GetDownloadStatUrl()
        {
            return BaseUrl + DownloadStatAddStats;
        }

        public string GetPrivatePolicyUrl(bool isChinese)
        {
            if (isChinese)
            {
                return @"https://www.vendor.example/privacy-notice/zh/customer/china";
            }
            return @"http://www.vendor.example/privacy-policy";
        }

        public string GetImageListUrl(int? targetVersionId)
        {
            // A null target keeps the "{version}" token, which GetContentUrl then fills from
            // _dataVersion. The locale segment here is language-country, not country-language.
            string version = targetVersionId == null ? "{version}" : targetVersionId.ToString();
            var endpoint = $"rest/list/{version}/image/{"{language}"}-{"{country}"}/{_userCurrentSettings.GetImageQualityValue()}";
            return GetContentUrl(endpoint);
        }

        public string GetImageItemDownloadUrl(int subVersionId, string connectImageId)
        {
            var endpoint = $"rest/image/item/{subVersionId}/{connectImageId}/{_userCurrentSettings.GetImageQualityValue()}/";
            return GetContentUrl(endpoint);
        }

        public string GetNewsListUrl(int versionIdOnServer)
        {
            // This list path orders the locale as language-country, while GetNewsPackageUrl uses
            // country-language.
            var url = $"{BaseUrl}rest/list/{versionIdOnServer}/news2/{"{language}"}-{"{country}"}/{"{businessStream}"}";
            return ReplacePlaceholders(url);
        }

        [SuppressMessage("Microsoft.Design", "CA1057:StringUriOverloadsCallSystemUriOverloads", Justification = "<Pending>")]
        public string GetNewsPackageUrl(int versionIdOnServer)
        {
            var uri = $"{BaseUrl}rest/news2/{versionIdOnServer}/{"{country}"}-{"{language}"}/{"{businessStream}"}";
            return ReplacePlaceholders(uri);
        }

        public string GetDocumentChangesUrl(int currentDocumentUpdateId, int updIdForCache)
        {
            // The cache update id comes before the locale segment and the current update id comes
            // last.
            var url = $"{BaseUrl}cached_document_changes/{updIdForCache}/{"{country}"}-{"{language}"}/{currentDocumentUpdateId}";

            return ReplacePlaceholders(url);
        }

        public string GetDocumentChangesParamsForCacheUrl(int currentDocumentUpdateId, bool getRelativeUrl)
        {
            // With getRelativeUrl true the base is left out and only the filled path is returned.
            var uri = (getRelativeUrl ? String.Empty : BaseUrl) + $"document_nc_changes_get_params_for_cache/{"{language}"}/{currentDocumentUpdateId}";

            return ReplacePlaceholders(uri);
        }

        public string GetPriceListExcelUrl()
        {
            // {version} is filled from _dataVersion and is empty when no data version has been
            // set.
            return ReplacePlaceholders($"{BaseUrl}{"{version}"}/ProductPricesFile/{"{country}"}-{"{language}"}");
        }

        public string GetDocumentsContentIdsRelativeUrl()
        {
            // A relative path with no base; the version segment leads.
            return ReplacePlaceholders($"{"{version}"}/content_documents/{"{language}"}");
        }

        public string GetVersionCompareUrl()
        {
            return BaseUrl + VersionCompare;
        }

        public string GetBackendVersionUrl(ServerTypeEnum serverType)
        {
            // Uses the same choice as BaseUrl, but for the passed server type instead of the
            // current setting, so another server's backend version can be queried.
            string baseUrl;
            switch (serverType)
            {
                case ServerTypeEnum.Production:
                    baseUrl = _fallBackCdnUrl ?? _baseUrl;
                    break;
                case ServerTypeEnum.Stage:
                    baseUrl = _stageBaseUrl;
                    break;
                case ServerTypeEnum.Test:
                    baseUrl = _testBaseUrl;
                    break;
                default:
                    baseUrl = _fallBackCdnUrl ?? _baseUrl;
                    break;
            }
            return baseUrl + BackendVersion;
        }

        public string GetChangedDocumentsInfoUrl()
        {
            return BaseUrl + DocumentUpdates;
        }

        public string GetEFinderSearchUrl(IList<string> partNumbers)
        {
            // An empty list returns the bare endpoint with no query string. Part numbers are not
            // escaped.
            var url = BaseUrl + EFinderSearch;
            for (int i = 0; i < partNumbers.Count; i++)
            {
                string partNumber = partNumbers[i];
                if (i == 0)
                {
                    // Only the first part number opens the query with '?'; later ones are joined
                    // with '&'.
                    url = url + @"?partnumbers=" + partNumber;
                }
                else
                {
                    url = url + "&partnumbers=" + partNumber;
                }

                // The country parameter is appended after every part number, so ["A","B"] with
                // country "de" gives "?partnumbers=A&countryCode=de&partnumbers=B&countryCode=de".
                url += $"{(ReplacePlaceholders(@"&countryCode={country}"))}";
            }

            return url;
        }

        public string GetEFinderConfigUrl()
        {
            return BaseUrl + "efinder/EfinderConfig" + ReplacePlaceholders(@"?countryCode={country}");
        }

        public string GetDocumentDownloadUrlInChina(string dravevioLibDocumentUrl)
        {
            // The whole library URL is escaped so it can sit inside one query value.
            var url = Uri.EscapeDataString(dravevioLibDocumentUrl);
            using (var unit = _unitOfWorkFactory.Create())
            {
                var repo = new AppConfigRepository(unit);
                // The configuration key is the integer value of the enum member, written as a
                // string.
                var configurationValue = repo.GetByKeyIfExists<string>(((int)AppConfigurationKeys.ChinaProxyUrlForDocStore).ToString());
                if (configurationValue != null && !string.IsNullOrWhiteSpace(configurationValue.Value))
                {
                    // The check lower-cases the value and only needs "https:" to appear somewhere
                    // in it; otherwise an exception is thrown.
                    if (!configurationValue.Value.ToLower().Contains("https:"))
                    {
                        throw new Exception("China document proxy url starts with http:// ( must be https)");
                    }
                    // The configured value is used as a format string, with {0} taking the escaped
                    // document URL.
                    return string.Format(configurationValue.Value, url);
                }
                // Used when there is no configuration entry or its value is empty or whitespace.
                return "https://proxy.vendor.example/Home/Download?url=" + url;
            }
        }

        public string GetImagesSingleZipUrl()
        {
            // Only the path goes through ReplacePlaceholders; BaseUrl is added afterwards
            // unchanged.
            return BaseUrl + ReplacePlaceholders($"{"{version}"}/offlinedata2/{UrlCountryAndLanguagePlaceholder}/{_userCurrentSettings.GetImageQualityValue()}/");
        }

        public string GetSubProductSingleRelativeUrl(string subProductId)
        {
            string baseUrl = "subproduct/" + UrlCountryAndLanguagePlaceholder + "/" + subProductId;
            return ReplacePlaceholders(baseUrl);
        }

        public string GetSubProductMirakleStoreAvabilityRelativeUrl()
        {
            string baseUrl = "subproductoffers/{country}";
            return ReplacePlaceholders(baseUrl);
        }

        public string GetSubProductOffersRelativeUrl(string subProductId)
        {
            string baseUrl = "subproductoffers/{country}/" + subProductId;
            return ReplacePlaceholders(baseUrl);
        }

        public string GetSubProductListRelativeUrl(string parentCid)
        {
            var baseUrl = "subproduct/" + UrlCountryAndLanguagePlaceholder + "/search/" + parentCid;
            return ReplacePlaceholders(baseUrl);
        }

        public string GetSubProductListPagedAbsoluteUrl(string parentCid, DataPage? page)
        {
            // Without a page the unpaged search path is used; with a page, the index and size are
            // added as path segments. Unlike the Relative methods, this one prefixes BaseUrl.
            var baseUrl = page != null
                ? $"subproduct/{UrlCountryAndLanguagePlaceholder}/search/{parentCid}/{page.Value.PageIndex}/{page.Value.PageSize}"
                : "subproduct/" + UrlCountryAndLanguagePlaceholder + "/search/" + parentCid;
            return BaseUrl + ReplacePlaceholders(baseUrl);
        }
        public string GetSubProductsAttribsRelativeUrl(string parentCid)
        {
            var baseUrl = "subproduct/" + UrlCountryAndLanguagePlaceholder + "/attributes/" + parentCid;
            return ReplacePlaceholders(baseUrl);
        }

        public string GetSubProductAttribValuesRelativeUrl(string parentCid, string attribCode)
        {
            var baseUrl = "subproduct/" + UrlCountryAndLanguagePlaceholder + "/attribvalues/" + parentCid + "/" + attribCode;
            return ReplacePlaceholders(baseUrl);
        }

        public string GetSubProductLinksRelativeUrl(string parentCid, DataPage? page)
        {
            var baseUrl = page != null
                ? $"subproduct/{UrlCountryAndLanguagePlaceholder}/links/{parentCid}/{page.Value.PageIndex}/{page.Value.PageSize}"
                : "subproduct/" + UrlCountryAndLanguagePlaceholder + "/links/" + parentCid;
            return ReplacePlaceholders(baseUrl);
        }

        public string GetPisSearcherRelativeUrl(string keyWord, DataPage? page)
        {
            // The keyword is escaped with Uri.EscapeDataString; a page adds pageIndex and pageSize
            // as query parameters.
            var baseUrl = page != null
                ? $"searcher/{UrlCountryAndLanguagePlaceholder}/pis/?keyword={Uri.EscapeDataString(keyWord)}&pageIndex={page.Value.PageIndex}&pageSize={page.Value.PageSize}"
                : "searcher/" + UrlCountryAndLanguagePlaceholder + $"/pis/?keyword={Uri.EscapeDataString(keyWord)}";
            return ReplacePlaceholders(baseUrl);
        }

        public string GetSubProductPriceRelativeUrl(string id, string countryCode, string languageCode)
        {
            // Country and language come from the arguments, not from settings.
            string baseUrl = "subproduct/" + countryCode + "-" + languageCode + "/getprice/" + id;
            return ReplacePlaceholders(baseUrl);
        }

        public string GetSubProductByBarcodeAbsoluteUrl()
        {
            return BaseUrl + "services/barcode_subproduct";
        }

        public string GetCitiesByCountryRelativeUrl(string productCid)
        {
            string baseUrl = "partner/cities/{country}/" + productCid + "/";
            return ReplacePlaceholders(baseUrl);
        }

        public string GetPartnersByCountryRelativeUrl()
        {
            string baseUrl = "partner/{version}/{country}-{language}";
            return ReplacePlaceholders(baseUrl);
        }

        public string GetPartnersByCityRelativeUrl(string productCid, string city)
        {
            // The city is trimmed at both ends but not escaped.
            string baseUrl = "partner/{country}/" + productCid + "/" + city.TrimStart().TrimEnd() + "/";
            return ReplacePlaceholders(baseUrl);
        }

        public string GetPartnersByLocationRelativeUrl(string productCid, GeoCoordinates location, double? distanceKm = null)
        {
            // Invariant culture keeps '.' as the decimal separator, e.g. 48.5 and not "48,5" under
            // a comma culture. The distance segment is added only when distanceKm has a value.
            string baseUrl = distanceKm != null
                ? "partner/{country}/" + productCid + "/" + location.Latitude.ToString(System.Globalization.CultureInfo.InvariantCulture) + "/" + location.Longitude.ToString(System.Globalization.CultureInfo.InvariantCulture) + "/" + distanceKm.Value.ToString(System.Globalization.CultureInfo.InvariantCulture) + "/"
                : "partner/{country}/" + productCid + "/" + location.Latitude.ToString(System.Globalization.CultureInfo.InvariantCulture) + "/" + location.Longitude.ToString(System.Globalization.CultureInfo.InvariantCulture) + "/";
            return ReplacePlaceholders(baseUrl);
        }

        public string GetPartnersByCountryRelativeUrl(string productCid, GeoCoordinates location)
        {
            // This overload uses the "partner/all" path with coordinates and has no distance
            // segment.
            string baseUrl = "partner/all/{country}/" + productCid + "/" + location.Latitude.ToString(System.Globalization.CultureInfo.InvariantCulture) + "/" + location.Longitude.ToString(System.Globalization.CultureInfo.InvariantCulture) + "/";
            return ReplacePlaceholders(baseUrl);
        }

        public string GetRegisterToTrainingAbsoluteUrl(string trainingId)
        {
            return BaseUrl + "trainings/register/" + trainingId;
        }

        public string GetUnRegisterFromTrainingAbsoluteUrl(string trainingId)
        {
            return BaseUrl + "trainings/deregister/" + trainingId;
        }

        public string GetAhEventUpdatingUrl(long? timeStamp)
        {
            // A timestamp adds one more segment, e.g. 1700 gives ".../ahevent/de-en/1700"; null
            // leaves the path ending at the locale.
            var formatedTimestamp = timeStamp != null ? $"/{timeStamp.Value}" : string.Empty;
            var url = BaseUrl + $"ahevent/{UrlCountryAndLanguagePlaceholder}{formatedTimestamp}";
            return ReplacePlaceholders(url);
        }
        public void SetSnapshotVersion(int documentSnapshotVersion)
        {
            // This setter and those for the data and labels versions only affect URLs built after
            // they are called.
            _snapshotVersion = documentSnapshotVersion;
        }

        public string GetConfigureProductAbsolutePath(string id, string countryCode, string languageCode)
        {
            string url = "services/configurator/" + countryCode + "-" + languageCode + "/" + id;
            return BaseUrl + ReplacePlaceholders(url);
        }

        public void SetDataVersion(int? dataVersionId)
        {
            _dataVersion = dataVersionId;
        }

        public void SetLabelsVersion(long labelsVersion)
        {
            _labelsVersion = labelsVersion;
        }

        public long GetLabelsVersion()
        {
            return _labelsVersion;
        }

        /// <summary>
        /// Updates all internal urls depending on server and country
        /// </summary>
        public void UpdateBaseServerFromSettings()
        {
            // Call this after the server source, the CDN source or the country changes so the
            // cached direct and CDN URLs are recomputed; a country change also drops any fallback
            // CDN.
            SetServersSource();
        }


        public string GetFeedbackUploadUrl()
        {
            // This and the other bare-constant getters return relative paths with no host.
            return FeedbackUploadUrl;
        }

        public string GetServiceDeskTicketUploadUrl()
        {
            return ServiceDeskTicketUploadUrl;
        }

        public string GetDocumentDownloadUrl(DocumentItem docForDownload)
        {
            // Only the part id is URL-encoded, and HttpUtility encodes spaces as '+'. The language
            // is mapped to an ISO code before formatting.
            var encodedDocPartId = System.Web.HttpUtility.UrlEncode(docForDownload.DravevioDocumentPartId);
            return string.Format(DocumentDownloadUrlFormat, DocumentDownloadBaseUrl, docForDownload.DravevioDocumentId, LanguageMapper.FixLanguageCodeToISO(docForDownload.Language), encodedDocPartId);
        }

        /// <summary>
        /// The document id is inserted without encoding.
        /// </summary>
        public string GetDocumentThumbnailUrl(string documentId)
        {
            return $"{DocumentDownloadBaseUrl}?DocumentID={documentId}&Action=Thumbnail";
        }

       
        public string GetAppRegistrationUrl()
        {
            return DirectServerUrl + AppRegistrationUrl;
        }

        public string GetLoginDataSourceUrl()
        {
            return DirectServerUrl + LoginDataSourceUrl;
        }

        public string GetStoredDocumentsUpdateUrl()
        {
            return StoredDocumentsUpdateUrl;
        }

        public void ActivateFallBackCdn()
        {
            // Candidates leave out the entry whose key equals the current CDN source setting.
            var cdnNames = ServerUrls.GetCdnSourceItems(_unitOfWorkFactory).Where(item => item.Key != _userCurrentSettings.CdnSource);

            string newCdnName;

            // The next name is worked out from the setting, not from the active fallback, so
            // repeated calls pick the same entry. A null source counts as the Auto name, and a
            // name with no digits gets "1", e.g. "Global" becomes "Global1".
            if (!(_userCurrentSettings.CdnSource ?? ServerUrls.CdnSourceEnums.Auto.ToString()).Any(char.IsDigit))
            {
                newCdnName = (_userCurrentSettings.CdnSource ?? ServerUrls.CdnSourceEnums.Auto.ToString()) + 1;
            }
            else
            {
                // Digits are stripped to get the base name, and the rest is parsed and
                // incremented, e.g. "Global2" gives "Global" and 3, so "Global3".
                var baseName = new string(_userCurrentSettings.CdnSource.Where(c => !char.IsDigit(c)).ToArray());
                int cdnIndex = int.Parse(_userCurrentSettings.CdnSource.Replace(baseName, string.Empty));
                cdnIndex++;
                newCdnName = baseName + cdnIndex;
            }

            // When no candidate has that key, the fallback becomes DirectServerUrl, which follows
            // the current server type.
            _fallBackCdnUrl = cdnNames.FirstOrDefault(item => item.Key == newCdnName).Value ?? DirectServerUrl;
        }

        public void DeactivateFallBackCdn()
        {
            _fallBackCdnUrl = null;
        }

        public string GetUserProfileUrl()
        {
            return UserProfileUrl;
        }


        /// <summary>
        /// Replaces placeholders in url.
        /// </summary>
        private string ReplacePlaceholders(string url)
        {
            // Settings are read on each call, so a new country or language shows up here even
            // before UpdateBaseServerFromSettings. Each Replace is ordinal and case-sensitive and
            // replaces every occurrence; a null setting value removes the token.
            url = url.Replace("{country}", _userCurrentSettings.Country);
            url = url.Replace("{language}", _userCurrentSettings.Language);
            // An unset data version turns {version} into an empty string, not "0".
            url = url.Replace("{version}", _dataVersion == null ? "":_dataVersion.ToString());
            url = url.Replace("{snapshotVersion}", _snapshotVersion.ToString());
            url = url.Replace("{labelsVersion}", _labelsVersion.ToString());
            // The business stream is written as its integer enum value.
            url = url.Replace("{businessStream}", ((int)_userCurrentSettings.BusinessStream).ToString());
            return url;
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1057:StringUriOverloadsCallSystemUriOverloads", Justification = "<Pending>")]
        private void SetServersSource()
        {
            // Stored CDN entries keyed Chinese or Global override the constant CDN defaults.
            var cdnNames = ServerUrls.GetCdnSourceItems(_unitOfWorkFactory).ToList();
            string chinaCdnUrl = cdnNames.FirstOrDefault(cdn => cdn.Key == ServerUrls.CdnSourceEnums.Chinese.ToString())
                                                .Value;
            if (chinaCdnUrl != null)
            {
                ChinaCdnUrl = chinaCdnUrl;
            }

            string globalCdnUrl = cdnNames.FirstOrDefault(cdn => cdn.Key == ServerUrls.CdnSourceEnums.Global.ToString())
                                          .Value;
            if (globalCdnUrl != null)
            {
                GlobalCdnUrl = globalCdnUrl;
            }
            var serverNames = ServerUrls.GetServerSourceItems(_unitOfWorkFactory).ToList();

            // Direct server entries use the same Chinese and Global keys, and fall back to
            // constants when missing.
            string directChinaServer = serverNames.FirstOrDefault(cdn => cdn.Key == ServerUrls.CdnSourceEnums.Chinese.ToString())
                                                .Value ?? Urls.Chinese;

            string directGlobalServer = serverNames.FirstOrDefault(cdn => cdn.Key == ServerUrls.CdnSourceEnums.Global.ToString())
                                                .Value ?? Urls.Global;
            // A fallback CDN chosen for the old country is dropped once the country differs from
            // the last run.
            if (_previousCountryCode != _userCurrentSettings.Country)
            {
                DeactivateFallBackCdn();
            }

            // An empty or Auto server source picks the China server only when the country compares
            // equal to CN; a named source is looked up by key, with the same country rule when it
            // is not found.
            if (string.IsNullOrEmpty(_userCurrentSettings.ServerSource) || _userCurrentSettings.ServerSource == ServerUrls.CdnSourceEnums.Auto.ToString())
            {

                _directServerUrl = LocalizationUtil.CompareToString(Countries.CN, _userCurrentSettings.Country) ? directChinaServer : directGlobalServer;
            }
            else
            {

                _directServerUrl = serverNames.FirstOrDefault(item => item.Key == _userCurrentSettings.ServerSource)
                                                .Value ?? (LocalizationUtil.CompareToString(Countries.CN, _userCurrentSettings.Country)
                                                ? directChinaServer : directGlobalServer);
            }
            // The CDN source uses the same Auto and country rule as the server source. The Direct
            // choice reads the DirectServerUrl property, so _directServerUrl must be assigned
            // before this step, and Stage or Test selection still applies.
            if (string.IsNullOrEmpty(_userCurrentSettings.CdnSource) || _userCurrentSettings.CdnSource == ServerUrls.CdnSourceEnums.Auto.ToString())
            {
                _baseUrl = LocalizationUtil.CompareToString(Countries.CN, _userCurrentSettings.Country) ? ChinaCdnUrl : GlobalCdnUrl;
            }
            else if (_userCurrentSettings.CdnSource == ServerUrls.CdnSourceEnums.Direct.ToString())
            {
                _baseUrl = DirectServerUrl;
            }
            else
            {
                _baseUrl = cdnNames.FirstOrDefault(item => item.Key == _userCurrentSettings.CdnSource)
                        .Value ??
                           (LocalizationUtil.CompareToString(Countries.CN, _userCurrentSettings.Country) ? ChinaCdnUrl : GlobalCdnUrl);
            }

            // Saved only at the end, so the country check above compares against the previous run.
            _previousCountryCode = _userCurrentSettings.Country;
        }

        public string GetSubProductShareLink(string subProductId)
        {
            // A null or empty id gives an empty string rather than a bare prefix.
            if (string.IsNullOrEmpty(subProductId))
            {
                return string.Empty;
            }
            // An empty prefix leaves out that segment; prefix "de" and id "123" give the share
            // prefix followed by "de/123".
            string countryCode = _countryLanguageService.GetSubProductShareLangCodePrefix(
                _userCurrentSettings.Country, _userCurrentSettings.Language);
            if (string.IsNullOrEmpty(countryCode))
            {
                return SubProductShareUrlPrefix + subProductId;
            }
            return SubProductShareUrlPrefix + countryCode + "/" + subProductId;
        }

        public string CreatePath(string path, UrlType urlType)
        {
            // Absolute paths are returned unchanged; any other UrlType is prefixed with the
            // current BaseUrl.
            switch (urlType)
            {
                case UrlType.Absolute:
                    return path;
                default:
                    return BaseUrl + path;
            }
        }

        public string GetLink(string link)
        {
            return link;
        }

    }
}

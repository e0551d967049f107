/*
 * Asks the server for version information by posting the client's version id, the app version,
 * country, language and numeric user id as JSON, and keeps the content lengths returned with each
 * answer. GetVersionInformationFromServer fills the shared _serverContentLengths list, and both
 * GetContentLengthFromVersionInfo overloads read it, keyed by the request's path and query plus
 * its gzip flag. ClearContentLengthCache empties the list, so lookups return null until a later
 * response supplies lengths again.
 */
namespace VelbeVik.Services.Update
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;
    using DRAVEVIO.DRASALIN.CommunicationModel.Model;
    using Download;
    using VelbeVik.Services.Update.Interfaces;
    using VelbeVik.Services.Interfaces;
    using Network;
    using Newtonsoft.Json;
    using Utilities.Url;
    using Authentication;
    using Helpers;

    /// <summary>
    /// Asks the server for version data and caches the expected content lengths for later download
    /// checks.
    /// </summary>
    public class DataVersionInfoService : IDataVersionInfoService
    {
        private readonly IUserCurrentSettings _userCurrentSettings;
        private readonly IUrlGenerator _urlGenerator;
        private readonly INetworkManager _networkManager;
        private readonly IDownloadService _downloadService;
        private readonly IAuthenticationManager _authenticationManager;

        /// <summary>
        /// Starts empty, so every lookup returns null until a version response has carried content
        /// lengths.
        /// </summary>
        private List<VersionItemContentLength> _serverContentLengths = new List<VersionItemContentLength>();

        public DataVersionInfoService(IDownloadService downloadService, IUserCurrentSettings userCurrentSettings, IUrlGenerator urlGenerator, INetworkManager networkManager, IAuthenticationManager authenticationManager)
        {
            _downloadService = downloadService;
            _userCurrentSettings = userCurrentSettings;
            _urlGenerator = urlGenerator;
            _networkManager = networkManager;
            _authenticationManager = authenticationManager;
        }

        public async Task<VersionItem> GetVersionInformationFromServer(int? currentClientVersionId, CancellationToken token)
        {
            // The anonymous object below is serialized with its property names as written
            // (clientVersion, appVersion, country, language, userId), and a null
            // currentClientVersionId is sent as -1.
            var appVersion = _networkManager.GetVersion();

            // @formatter:off
            var versionCompareParams = new
            {
                clientVersion = currentClientVersionId ?? -1,
                appVersion,
                country = _userCurrentSettings.Country,
                language = _userCurrentSettings.Language,
                userId = GetUserId()
            };
            // @formatter:on

            try
            {
                // The post is made without authentication and can be cancelled through token.
                var result = await _downloadService.PostStringContentWithoutAuthAsync(_urlGenerator.GetVersionCompareUrl(), JsonConvert.SerializeObject(versionCompareParams), "application/json", token);
                
                // The log entry is written only after the post returns, so a failed or cancelled
                // request logs nothing here.
                LogHelper.UpdateSimpleLog("GetVersionInformationFromServer: " + _urlGenerator.GetVersionCompareUrl());

                if (string.IsNullOrWhiteSpace(result))
                {
                    throw new Exception("Unable to get version information from server (empty response)");
                }

                var versionInfo = JsonConvert.DeserializeObject<VersionItem>(result);

                if (versionInfo.ContentLength != null && versionInfo.ContentLength.Count > 0)
                {
                    // Lengths from successive calls are merged rather than replaced until
                    // ClearContentLengthCache is called.
                    _serverContentLengths =
                        _serverContentLengths.Union(versionInfo.ContentLength).Distinct().ToList();
                }

                // A LabelsVersion of 0 counts as an invalid response and raises an exception, as
                // an empty body does.
                if (versionInfo.LabelsVersion == 0)
                {
                    throw new Exception("Invalid LabelsVersion returned from server from version info endpoint, LabelsVersion must be != 0");
                }

                return versionInfo;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void ClearContentLengthCache()
        {
            // The field gets a new empty list, so lookups return null until the next version
            // response adds lengths.
            _serverContentLengths = new List<VersionItemContentLength>();
        }

        public int? GetContentLengthFromVersionInfo(string fullUrl, bool isGzip)
        {
            // The string is parsed by new Uri, which throws UriFormatException for a relative or
            // malformed address.
            return this.GetContentLengthFromVersionInfo(new Uri(fullUrl), isGzip);
        }

        public int? GetContentLengthFromVersionInfo(Uri uri, bool isGzip)
        {
            // @formatter:off
            var result = _serverContentLengths.Where(cl => (cl.Url ?? "").ToLower() == (uri.PathAndQuery).ToLower() && cl.Gzip == isGzip)
                                        .Select(cl => new int?(cl.Length))
                                        .FirstOrDefault();

            // With no match the result is already null; a zero or negative length is also turned
            // into null, meaning unknown.
            if (result <= 0)
            {
                result = null;
            }
            // @formatter:on

            return result;
        }

        private int? GetUserId()
        {
            int uid;
            // A missing or non-numeric Uid sends a null userId.
            if (!int.TryParse(_authenticationManager.Uid, out uid))
            {
                return null;
            }

            return uid;
        }
    }
}

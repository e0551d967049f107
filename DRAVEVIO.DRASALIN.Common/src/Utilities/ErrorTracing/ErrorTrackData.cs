/*
 * Carries the fields of one error report, all settable strings; the parameterless constructor and
 * the setters let a JSON serializer rebuild it from the queued text.
 */
namespace DRAVEVIO.DRASALIN.Common.Utilities.ErrorTracing
{
    /// <summary>
    /// One error report, queued as JSON by the reliable sender. InstallationId is stamped by
    /// ErrorSenderGateway.Send.
    /// </summary>
    public class ErrorTrackData
    {
        /// <summary>
        /// Leaves every property null.
        /// </summary>
        public ErrorTrackData()
        {
        }

        /// <summary>
        /// Only version, appId and message are needed; the locale and device fields default to
        /// null, and InstallationId is never set here.
        /// </summary>
        public ErrorTrackData(string version, string appId, string message, string countryCode = null, string languageCode = null,
            string osVersion = null, string deviceModel = null, string deviceManufacturer = null)
        {
            Version = version;
            AppId = appId;
            Message = message;
            CountryCode = countryCode;
            LanguageCode = languageCode;
            OsVersion = osVersion;
            DeviceModel = deviceModel;
            DeviceManufacturer = deviceManufacturer;
        }

        public string Version { get; set; }
        public string AppId { get; set; }
        public string Message { get; set; }
        public string CountryCode { get; set; }
        public string LanguageCode { get; set; }
        public string OsVersion { get; set; }
        public string DeviceModel { get; set; }
        public string DeviceManufacturer { get; set; }
        public string InstallationId { get; set; }
    }
}

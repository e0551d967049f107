/*
 * Refreshes a stored ETag client setting. The value comes either from the server version
 * information or from the tag of the given URL, depending on the setting type. The result is
 * written to the live database or to the update copy, chosen by inCurrent.
 */
using System.Threading;
using System.Threading.Tasks;
using VelbeVik.Services.ClientSettings;

namespace VelbeVik.Services.Update.JobsSpecific
{
    public class EtagSpecificJob : SpecificJobBase
    {
        public static async Task UpdateETagAsync(string url, ClientSettingType clientSettingType, bool inCurrent,
            CancellationToken currentCancellationToken)
        {
            // The version information is fetched in every case, even for types that read the tag
            // from the URL.
            var version = await _dataVersionInfoService.GetVersionInformationFromServer(0, currentCancellationToken);
            var etagValue = string.Empty;
            // Any type not listed here stores an empty string, replacing any earlier value.
            switch (clientSettingType)
            {
                case ClientSettingType.UserPortfolioEtag:
                    etagValue = version.PortfolioHash;
                    break;

                case ClientSettingType.ContentETag:
                case ClientSettingType.CountryETag:
                case ClientSettingType.LanguageETag:
                case ClientSettingType.DocumentETag:
                case ClientSettingType.AppConfigurationEtag:
                    etagValue = await _downloadUpdateHelper.GetTagValue(url, currentCancellationToken);
                    break;

                case ClientSettingType.PredefiniedPortfolioEtag:
                    etagValue = version.PredefinedPortfolioEtag;
                    break;
            }

            using (var uow = inCurrent ? _unitOfWorkFactory.Create() : _unitOfWorkFactory.CreateForUpdateCopy())
            {
                var repo = new ClientSettingsRepository(uow);
                await repo.InsertOrReplace(new ClientSetting(clientSettingType, etagValue));
            }
        }
    }
}

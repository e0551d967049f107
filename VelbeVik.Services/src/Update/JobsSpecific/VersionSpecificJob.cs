/*
 * Reads and writes data version ids that client settings store as strings, either in the current
 * database (Create) or in the update copy (CreateForUpdateCopy), through the inherited static
 * _unitOfWorkFactory. CheckDataVersionAfterUpdate compares the stored CurrentVersionId with an
 * expected value and throws on mismatch. The DataVersionIdForDownload helpers keep that id
 * together with the server date it relates to.
 */
using VelbeVik.Services.Base.Repository;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.ClientSettings;
using VelbeVik.Services.Update.Helpers;
using System;
using System.Threading.Tasks;

namespace VelbeVik.Services.Update.JobsSpecific
{
    public class VersionSpecificJob : SpecificJobBase
    {
        public static void CheckDataVersionAfterUpdate(int? expectedDataVersion)
        {
            // A null expected version throws before the database is opened.
            if (!expectedDataVersion.HasValue)
            {
                throw new Exception($"{nameof(CheckDataVersionAfterUpdate)} expectedDataVersion == null");
            }

            using (var uow = _unitOfWorkFactory.Create())
            {
                int? currentDataVersionId = null;
                var clientSettingsRepo = new ClientSettingsRepository(uow);
                string currentDataVersionIdString =
                    clientSettingsRepo.GetString(ClientSettingType.CurrentVersionId);
                // A missing or empty setting stays null and can never equal the non-null expected
                // value, so it fails the check.
                if (!string.IsNullOrEmpty(currentDataVersionIdString))
                {
                    // Throws FormatException if the stored text is not an integer.
                    currentDataVersionId = int.Parse(currentDataVersionIdString);
                }
                // Lifted int? comparison. For example, stored "42" with an expected 43 is logged
                // and thrown, while stored "43" passes.
                if (currentDataVersionId != expectedDataVersion)
                {
                    var msg =
                        $"{nameof(CheckDataVersionAfterUpdate)} fails {nameof(currentDataVersionId)} != {nameof(expectedDataVersion)}. {nameof(currentDataVersionId)}: {currentDataVersionId}, {nameof(expectedDataVersion)}: {expectedDataVersion}";
                    LogHelper.UpdateSimpleLog(msg);
                    throw new Exception(msg);
                }
            }
        }

        public static int? GetDataVersionIdForDownload(IUnitOfWork uow)
        {
            var clientSettingsRepo = new ClientSettingsRepository(uow);
            var dataVersionIdAfterUpdateString = clientSettingsRepo.GetString(ClientSettingType.DataVersionIdForDownload);
            // A missing or empty setting gives null; non-numeric text makes int.Parse throw.
            return string.IsNullOrEmpty(dataVersionIdAfterUpdateString) ?
                                null :
                                int.Parse(dataVersionIdAfterUpdateString);
        }

        public static async Task SetDataVersionIdForDownload(ClientSettingsRepository repo,
                                                        int? dataVersionIdAfterUpdate,
                                                        DateTime date)

        {
            // A null id is stored as a null value. The date is written in the round-trip "O"
            // format so it can be parsed back exactly.
            await repo.InsertOrReplace(new ClientSetting(ClientSettingType.DataVersionIdForDownload, dataVersionIdAfterUpdate?.ToString()));
            await repo.InsertOrReplace(new ClientSetting(ClientSettingType.ServerDataVersionForDownloadDate, date.ToString("O")));
        }

        public static int? GetDataVersionIdForDownload(bool inCurrent)
        {
            // inCurrent true reads the current database and false reads the update copy.
            using (var uow = inCurrent ? _unitOfWorkFactory.Create() : _unitOfWorkFactory.CreateForUpdateCopy())
            {
                return GetDataVersionIdForDownload(uow);
            }
        }

        public static async Task SetDataVersionIdForDownloadAsync(bool inCurrent,
                                                                  int? dataVersionIdAfterUpdate,
                                                                  DateTime date)

        {
            using (var uow = inCurrent ? _unitOfWorkFactory.Create() : _unitOfWorkFactory.CreateForUpdateCopy())
            {
                var repo = new ClientSettingsRepository(uow);
                await SetDataVersionIdForDownload(repo, dataVersionIdAfterUpdate, date);
            }
        }
    }
}

using VelbeVik.Services.ClientSettings;
using VelbeVik.Services.Update.Helpers;
using System.Threading.Tasks;

namespace VelbeVik.Services.Update.JobsSpecific
{
    /// <summary>
    /// The document snapshot versions: the one the local documents were built from and the one the
    /// server announced with the last version check.
    /// </summary>
    public class SnapshotSpecificJob : SpecificJobBase
    {
        /// <summary>
        /// Null when no documents were stored yet.
        /// </summary>
        public static int? GetCurrentSnapshotVersion()
        {
            using (var uow = _unitOfWorkFactory.Create())
            {
                var value = new ClientSettingsRepository(uow).GetString(ClientSettingType.DocumentSnapshotVersion);
                return int.TryParse(value, out var version) ? version : null;
            }
        }

        /// <summary>
        /// 0 when the server version was not stored yet. caller only goes to the update log.
        /// </summary>
        public static int GetServerSnapshotVersion(bool inCurrent, string caller)
        {
            using (var uow = inCurrent ? _unitOfWorkFactory.Create() : _unitOfWorkFactory.CreateForUpdateCopy())
            {
                var version = new ClientSettingsRepository(uow).Get(ClientSettingType.ServerDocumentSnapshotVersion, 0);
                LogHelper.UpdateSimpleLog($"GetServerSnapshotVersion({caller}): {version}");
                return version;
            }
        }

        /// <summary>
        /// Stores the snapshot version of the documents just written, in the update copy, and the
        /// same update id as the one that the next update asks the changes after. An update whose
        /// documents had no changes brings no id (0) and leaves the stored ones.
        /// </summary>
        public static async Task UpdateSnapshotVersionAsync(int snapshotVersion)
        {
            if (snapshotVersion == 0)
            {
                return;
            }

            using (var uow = _unitOfWorkFactory.CreateForUpdateCopy())
            {
                await new ClientSettingsRepository(uow).InsertOrReplace(new ClientSetting(ClientSettingType.DocumentSnapshotVersion, snapshotVersion.ToString()));
                await new ClientSettingsRepository(uow).InsertOrReplace(new ClientSetting(ClientSettingType.DocumentUpdateId, snapshotVersion.ToString()));
            }
        }
    }
}

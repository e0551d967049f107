/*
 * Replaces the stored localized labels with a downloaded set, records the downloaded labels
 * version as a client setting, then reloads translation data, all through one update-copy unit of
 * work.
 */
using VelbeVik.Services.Base.Repository;
using VelbeVik.Services.ClientSettings;
using VelbeVik.Services.Label;
using System;
using System.Collections;
using System.Linq;
using System.Threading.Tasks;

namespace VelbeVik.Services.Update.JobsSpecific
{
    public class LabelsTranslationsSpecificJob : SpecificJobBase
    {
        public static async Task SaveLabelsToDb(IEnumerable labels)
        {
            long downloadedLabelsVersion = _urlGenerator.GetLabelsVersion();
            // The default of a long is 0, so a zero version throws before any table is cleared.
            if (downloadedLabelsVersion == default)
            {
                throw new Exception("Unable to get downloaded labels version (expected value != 0)");
            }

            using var uow = _unitOfWorkFactory.CreateForUpdateCopy();
            var repo = new Repository<LocalizedLabel>(uow);
            var settingsRepo = new ClientSettingsRepository(uow);
            
            await repo.ClearTable();
            // OfType skips any element that is not a LocalizedLabel.
            await repo.InsertOrReplaceAll(labels.OfType<LocalizedLabel>());
            
            await settingsRepo.InsertOrReplace(new ClientSetting(ClientSettingType.LabelsVersion, downloadedLabelsVersion.ToString()));

            // Both reloads run after the writes and are passed the same unit of work.
            await LabelTranslationsLoader.ReloadTranslationsIfNecessary(uow);
            await _languageTranslationsService.ReloadCache(uow);
        }
    }
}

/*
 * Content update operations. UpdateAsync runs an update of a given UpdateType, reports byte
 * progress and job progress through two IProgress objects, and returns a bool. GetUpdateSizeAsync
 * returns an int size, and the seed-data calls check for seed data and acquire it.
 */
using VelbeVik.Services.Download;
using VelbeVik.Services.Update.Model;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace VelbeVik.Services.Update
{
    public interface IUpdateService
    {
        bool IsDuringUpdate { get; }

        ContentAvailableData ContentAvailableData { get; }

        Task<bool> UpdateAsync(UpdateType updateType, IProgress<DownloadBytesProgress> userProgressReporter, IProgress<UpdateJobProgress> updateJobProgressReporter, CancellationToken token,
            PartialUpdateConfig config = null, bool suppressErrorMessages = false);

        Task<int> GetUpdateSizeAsync(bool updateAllTables, CancellationToken cancellationToken);

        bool IsSeedDataLoaded();

        Task AcquireSeedDataAsync(CancellationToken cancellationToken);

        Task RefreshContentAvailableDataAsync();
    }
}

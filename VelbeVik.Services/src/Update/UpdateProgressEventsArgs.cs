/*
 * Immutable pair of download and update-jobs progress values that UpdateCheckerService sends with
 * every ProgressChanged event.
 */
namespace VelbeVik.Services.Update
{
    public class UpdateProgressEventsArgs
    {
        public UpdateProgressEventsArgs(double downloadProgress, double updateJobsProgress)
        {
            DownloadProgress = downloadProgress;
            UpdateJobsProgress = updateJobsProgress;
        }

        public double DownloadProgress { get; }

        public double UpdateJobsProgress { get; }
    }
}

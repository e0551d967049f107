/*
 * Holds completed and total job counts and a started job name. The constructor only reads its `in`
 * argument and copies all three values into settable properties.
 */
namespace VelbeVik.Services.Update.Model
{
    public class UpdateJobProgress
    {
        public UpdateJobProgress(in int completedParts, int totalParts, string startedJob)
        {
            CompletedJobs = completedParts;
            StartedJobName = startedJob;
            TotalJobs = totalParts;
        }

        public int CompletedJobs { get; set; }
        public string StartedJobName { get; set; }
        public int TotalJobs { get; set; }
    }
}

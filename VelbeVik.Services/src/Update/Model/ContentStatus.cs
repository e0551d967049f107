/*
 * Content update states; UpdateRunning equals UpdateInProgress (2) and NewContentAvailable equals
 * UpdateAvailable (1).
 */
namespace VelbeVik.Services.Update.Model
{
    public enum ContentStatus
    {
        UpToDate,
        UpdateAvailable,
        UpdateInProgress,
        UpdateRunning = UpdateInProgress,
        NewContentAvailable = UpdateAvailable
    }
}

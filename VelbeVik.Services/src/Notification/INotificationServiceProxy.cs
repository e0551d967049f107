namespace VelbeVik.Services.Notification
{
    /// <summary>
    /// The notification service as the services layer reaches it: NotificationsServiceProxy hands
    /// each call to the registered INotificationService.
    /// </summary>
    public interface INotificationServiceProxy : INotificationService
    {
    }
}

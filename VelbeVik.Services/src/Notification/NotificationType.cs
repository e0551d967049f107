/*
 * Four kinds of notification: a new update, a message, a background notification and a mass
 * notification.
 */
namespace VelbeVik.Services.Notification
{
    public enum NotificationType
    {
        NewUpdate,

        Message,
        Background,
        MassNotification
    }
}

/*
 * Numbers push notification services; Firebase is an alias of FirebaseCloudMessaging (2), so both
 * names give the same stored value.
 */
namespace DRAVEVIO.DRASALIN.CommunicationModel.Enum
{
    public enum PushNotificationProvider
    {
        /// <summary>
        /// Empty (0) stands for no provider.
        /// </summary>
        Empty = 0,
        ApplePushNotification = 1,
        FirebaseCloudMessaging = 2,
        WindowsPushNotification = 3,
        PushyMe = 4,
        Firebase = FirebaseCloudMessaging
    }
}

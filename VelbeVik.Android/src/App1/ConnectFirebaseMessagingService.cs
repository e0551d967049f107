/*
 * Turns incoming Firebase push messages into local Android notifications that open MainActivity
 * when tapped. OnMessageReceived passes each message to ShowNotification. ShowNotification reads
 * an XML payload from the "xml" data entry and takes its type attribute and its title, msg and id
 * elements. It posts a notification only when the type parses as a NotificationType, and it passes
 * the parsed values to MainActivity as intent extras. Any exception thrown while parsing or
 * posting is caught and reported through ErrorSenderGateway.
 */
using System;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using VelbeVik;
using VelbeVik.Services.Notification;
using DRAVEVIO.DRASALIN.Common.Gateways;
using DRAVEVIO.DRASALIN.Common.Utilities.ErrorTracing;
using Firebase.Messaging;

namespace App1
{
    [Service(Exported = true), IntentFilter(new String[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class ConnectFirebaseMessagingService : FirebaseMessagingService
    {
        public override void OnCreate()
        {
            base.OnCreate();
        }

        protected override void AttachBaseContext(Context @base)
        {
            base.AttachBaseContext(@base);
        }

        public override void OnMessageReceived(RemoteMessage message)
        {
            base.OnMessageReceived(message);
            ShowNotification(message);
        }

        private void ShowNotification(RemoteMessage message)
        {
            try
            {
                Intent intent = new Intent(Android.App.Application.Context, typeof(MainActivity));
                // No notification is shown when the "xml" entry is absent or the type attribute is
                // missing or empty. None is shown either when the type is not a NotificationType
                // value that Enum.TryParse accepts.
                if (message.Data.ContainsKey("xml"))
                {
                    var payload = message.Data["xml"];
                    var xml = XElement.Parse(payload);

                    var type = string.Empty;

                    type = xml.Attribute("type")?.Value;
                    if (!string.IsNullOrEmpty(type))
                    {
                        var title = xml.Element("title")?.Value;
                        var msg = xml.Element("msg")?.Value;

                        NotificationType notificationType;
                        if (Enum.TryParse(type, out notificationType))
                        {
                            intent.PutExtra("NotificationType", notificationType.ToString());
                            intent.PutExtra("Title", title);
                            intent.PutExtra("Message", msg);

                            // Without an id element, the hash of the whole payload string is used
                            // as the id.
                            var id = xml.Element("id")?.Value ?? payload.GetHashCode().ToString();

                            int intId;
                            // A numeric id such as "42" is used as is. Any other text is hashed
                            // and made non-negative.
                            if (!int.TryParse(id, out intId))
                            {
                                intId = Math.Abs(id.GetHashCode());
                            }

                            // intId serves as both the request code and the notification id. A
                            // later message with the same id therefore replaces the earlier
                            // notification, and CancelCurrent cancels its pending intent.
                            var pendingIntent = PendingIntent.GetActivity(Android.App.Application.Context, intId, intent, PendingIntentFlags.CancelCurrent | PendingIntentFlags.UpdateCurrent);
                            // The title falls back to "VelbeVik". The text falls back to the body
                            // of the message's notification part.
                            var notificationBuilder = new Notification.Builder(this)

                                    .SetDefaults(NotificationDefaults.Vibrate | NotificationDefaults.Sound)
                                    .SetContentTitle(title ?? "VelbeVik")
                                    .SetSmallIcon(Resource.Drawable.notification_icon)
                                    .SetContentText(msg ?? message.GetNotification().Body)
                                    .SetAutoCancel(true)
                                    .SetContentIntent(pendingIntent);

                            var notificationManager = Android.App.NotificationManager.FromContext(Android.App.Application.Context);

                            notificationManager.Notify(intId, notificationBuilder.Build());
                        }
                    }
                }
            }
            catch (Exception e)
            {
                ErrorSenderGateway.Send(new ErrorTrackData(NetworkManagerGateway.GetVersion(), NetworkManagerGateway.GetApplicationId(), e.ToString()));
            }
        }
    }
}

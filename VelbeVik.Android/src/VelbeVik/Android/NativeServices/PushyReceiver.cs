/*
 * Handles Pushy broadcasts the same way the Firebase service handles its messages. An "xml" string
 * extra whose root has a parsable "type" attribute becomes a notification that opens MainActivity,
 * plus a popup on the main thread; other intents are ignored. It differs in a few ways: it is
 * static and uses the broadcast's context, the text falls back to an empty string, and
 * Pushy.SetNotificationChannel is applied to the builder. Errors are both reported and written to
 * the simple log.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using DRAVEVIO.DRASALIN.CommunicationModel.Enum;
using DRAVEVIO.DRASALIN.CommunicationModel.Model.MassNotifications;
using DRAVEVIO.DRASALIN.Common.Gateways;
using DRAVEVIO.DRASALIN.Common.Utilities.ErrorTracing;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using VelbeVik.Services.Notification;
using VelbeVik.Services.Update.Helpers;
using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.Core.App;
using ME.Pushy.Sdk;
using Newtonsoft.Json;
using VelbeVik.Services.Utilities.Messaging;
using Application = Android.App.Application;
using NotificationType = VelbeVik.Services.Notification.NotificationType;

namespace VelbeVik.Android.NativeServices
{
    [BroadcastReceiver(
       Enabled = true,
       Exported = false)]
    [IntentFilter(new[] { "pushy.me" })]
    public class PushyReceiver : BroadcastReceiver
    {
        // Same channel id as the Firebase service, so notifications from both providers go into
        // one channel.
        const string ChannelId = "VelbeVik - Push Notifications";

        public override void OnReceive(Context context, Intent intent)
        {
            ShowNotification(context, intent);
        }


        static void ShowNotification(Context context, Intent inputIntent)
        {
            try
            {
                var intent = new Intent(Application.Context, typeof(MainActivity));

                // check and parse xml
                if (inputIntent.Extras?.ContainsKey("xml") ?? false)
                {
                    var xml = inputIntent.GetStringExtra("xml");
                    var xDoc = XElement.Parse(xml);
                    // validate embedded values
                    var strType = xDoc.Attribute("type")?.Value;

                    if (!string.IsNullOrEmpty(strType))
                    {
                        var title = xDoc.Element("title")?.Value;
                        var notificationMessage = xDoc.Element("msg")?.Value;
                        var notificationUrlTitle = xDoc.Element("urlTitle")?.Value;
                        var notificationUrlLink = xDoc.Element("urlLink")?.Value;

                        var productsElement = xDoc.Elements("products");
                        // Lazy, as in the Firebase path: a FormatException from an isPisProduct
                        // value that is neither true nor false surfaces at serialization below,
                        // inside the try.
                        var massNotificationsProductDtos = productsElement.Descendants("product").Select(item => new MassNotificationsProduct
                        {
                            CID = item.Element("cid")?.Value,
                            Name = item.Element("name")?.Value,
                            IsPisProduct = Convert.ToBoolean(item.Element("isPisProduct")?.Value)
                        });

                        // Numeric type text such as "2" also parses, even without a matching
                        // member.
                        if (Enum.TryParse<NotificationType>(strType, out var notificationType))
                        {
                            intent.PutExtra("NotificationType", notificationType.ToString());
                            intent.PutExtra("Title", title);
                            intent.PutExtra("Message", notificationMessage);
                            intent.PutExtra("UrlTitle", notificationUrlTitle);
                            intent.PutExtra("UrlLink", notificationUrlLink);
                            intent.PutExtra("Products", JsonConvert.SerializeObject(massNotificationsProductDtos));
                            
                            // Parse notification id, if not exist generate new one
                            var notificationId = xDoc.Element("id")?.Value ?? xml.GetHashCode().ToString();
                            // Example: an id of "7" gives 7, and a non-numeric id gives the
                            // absolute value of its hash. The value is both the pending intent's
                            // request code and the notification id.
                            if (!int.TryParse(notificationId, out var notificationIntId))
                                notificationIntId = Math.Abs(notificationId.GetHashCode());
                            // If new notification arrives with same id as old one, android will override false then
                            var pendingIntent = PendingIntent.GetActivity(Application.Context, notificationIntId, intent, PendingIntentFlags.CancelCurrent | PendingIntentFlags.UpdateCurrent);

                            // Built on the broadcast's context; a missing msg leaves the text
                            // empty instead of falling back to another field.
                            var notificationBuilder = new NotificationCompat.Builder(context, ChannelId)
                                .SetContentTitle(title ?? "VelbeVik")
                                .SetSmallIcon(Resource.Mipmap.icon)
                                .SetContentText(notificationMessage ?? string.Empty)
                                .SetAutoCancel(true)
                                .SetContentIntent(pendingIntent);
                            notificationBuilder.SetDefaults((int)NotificationDefaults.Vibrate | (int)NotificationDefaults.Sound);
                            Pushy.SetNotificationChannel(notificationBuilder, context);
                            var notification = notificationBuilder.Build();

                            var notificationManager = Xamarin.Essentials.Platform.AppContext.GetSystemService(Context.NotificationService) as NotificationManager;

                            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                            {
                                // Created or updated on each message, named after that message's
                                // title, or after the app when the title is missing.
                                var notificationChannel = new NotificationChannel(ChannelId, title ?? "VelbeVik", NotificationImportance.Default);
                                notificationChannel.SetShowBadge(false);
                                notificationChannel.EnableLights(false);
                                notificationManager?.CreateNotificationChannel(notificationChannel);
                                notificationBuilder.SetChannelId(ChannelId);
                            }

                            // Posting under the parsed id means only a notification with the
                            // same id replaces the previous one in the shade.
                            notificationManager?.Notify(notificationIntId, notification);

                            // Runs on the UI thread after this method returns, so failures there
                            // are not caught below.
                            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                                Resolver.Resolve<IPopupManager>()
                                    .DisplayNotification(title, notificationMessage, notificationUrlTitle,
                                        notificationUrlLink, massNotificationsProductDtos));

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // If sending the report throws, the log line below is not written.
                ErrorSenderGateway.Send(new ErrorTrackData(NetworkManagerGateway.GetVersion(), NetworkManagerGateway.GetApplicationId(), ex.ToString(), NetworkManagerGateway.GetCountryCode(), NetworkManagerGateway.GetLanguageCode(), NetworkManagerGateway.GetOsVersion(), NetworkManagerGateway.GetDeviceModel(), NetworkManagerGateway.GetDeviceManufacturer()));

                LogHelper.UpdateSimpleLog($"PushyReceiver error: {ex.Message}");
            }
        }
    }
}

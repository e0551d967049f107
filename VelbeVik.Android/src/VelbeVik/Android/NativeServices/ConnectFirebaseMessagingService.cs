/*
 * Turns incoming Firebase messages into system notifications and in-app popups, and passes
 * refreshed push tokens on to the notification service. A message is acted on only when its data
 * holds an "xml" entry whose root carries a "type" attribute that parses as NotificationType. The
 * title, text, link and product list are then stored as extras on a MainActivity intent, and that
 * intent is attached to the posted notification. The same values are also shown in a popup on the
 * main thread. Failures while showing are sent to ErrorSenderGateway. Token refreshes go through
 * PushNotificationTokenHandler, which resolves the service lazily and keeps it in a static field.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using DRAVEVIO.DRASALIN.CommunicationModel.Enum;
using DRAVEVIO.DRASALIN.CommunicationModel.Model.MassNotifications;
using DRAVEVIO.DRASALIN.Common.Gateways;
using DRAVEVIO.DRASALIN.Common.Utilities.ErrorTracing;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.Core.App;
using VelbeVik.Services.Notification;
using VelbeVik.Services.Update.Helpers;
using Firebase.Messaging;
using Newtonsoft.Json;
using VelbeVik.Services.Utilities.Messaging;
using Application = Android.App.Application;
using NotificationType = VelbeVik.Services.Notification.NotificationType;

namespace VelbeVik.Android.NativeServices
{
    [Service(Exported = true)]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class ConnectFirebaseMessagingService : FirebaseMessagingService
    {
        // Used both as the builder's channel and as the id of the channel created on Android 8.0
        // and later, so the posted notification is tied to that channel.
        const string ChannelId = "VelbeVik - Push Notifications";

        public override void OnMessageReceived(RemoteMessage message)
        {
            base.OnMessageReceived(message);

            ShowNotification(message);
        }

        // All parsing and posting sits inside one try, so malformed XML, a failed conversion or a
        // failed call ends in an error report instead of an exception escaping the callback.
        // Messages with no "xml", an empty type or a type that does not parse are dropped without
        // any report.
        private void ShowNotification(RemoteMessage message)
        {
            try
            {
                var intent = new Intent(Application.Context, typeof(MainActivity));

                // check and parse xml
                if (message.Data.ContainsKey("xml"))
                {
                    var xml = message.Data["xml"];
                    // XElement.Parse throws on malformed text, and the catch below reports it.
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
                        // Select is lazy, so products are built when serialized below and built
                        // again when the popup enumerates them. Convert.ToBoolean gives false for
                        // a missing isPisProduct element but throws FormatException on text other
                        // than true or false; that exception surfaces at serialization, inside the
                        // try.
                        var massNotificationsProductDtos = productsElement.Descendants("product").Select(item => new MassNotificationsProduct
                        {
                            CID = item.Element("cid")?.Value,
                            Name = item.Element("name")?.Value,
                            IsPisProduct = Convert.ToBoolean(item.Element("isPisProduct")?.Value)
                        });

                        // TryParse is case-sensitive here and also accepts numeric text, so "2"
                        // yields that numeric value even if no member is defined with it.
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
                            // Example: an id of "42" becomes 42, and "abc" becomes the absolute
                            // hash of "abc". With no id, the fallback is the xml's hash, already
                            // numeric text such as "-1234", which parses directly and so can be
                            // negative. The result is also the pending intent's request code, so
                            // notifications with different ids keep separate intents and extras.
                            if (!int.TryParse(notificationId, out var notificationIntId))
                                notificationIntId = Math.Abs(notificationId.GetHashCode());
                            // If new notification arrives with same id as old one, android will override false then
                            var pendingIntent = PendingIntent.GetActivity(Application.Context, notificationIntId, intent, PendingIntentFlags.CancelCurrent | PendingIntentFlags.UpdateCurrent);

                            // The title falls back to the app name, and the text falls back to the
                            // body of the message's notification payload when the xml has no msg.
                            // Auto-cancel removes the notification once it is tapped.
                            var notificationBuilder = new NotificationCompat.Builder(this, ChannelId)
                                .SetContentTitle(title ?? "VelbeVik")
                                .SetSmallIcon(Resource.Mipmap.icon)
                                .SetContentText(notificationMessage ?? message.GetNotification().Body)
                                .SetAutoCancel(true)
                                .SetContentIntent(pendingIntent);
                            // On Android 8.0 and later, sound and vibration follow the channel's
                            // settings rather than these defaults.
                            notificationBuilder.SetDefaults((int)NotificationDefaults.Vibrate | (int)NotificationDefaults.Sound);

                            // If the lookup or the cast yields null, nothing is posted, but the
                            // popup below is still shown.
                            var notificationManager = Xamarin.Essentials.Platform.AppContext.GetSystemService(Context.NotificationService) as NotificationManager;

                            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                            {
                                // The channel name takes this message's title. Creating a channel
                                // with an existing id updates its name instead of adding a second
                                // channel.
                                var notificationChannel = new NotificationChannel(ChannelId, title ?? "VelbeVik", NotificationImportance.Default);
                                notificationChannel.SetShowBadge(false);
                                notificationChannel.EnableLights(false);
                                notificationManager?.CreateNotificationChannel(notificationChannel);
                                notificationBuilder.SetChannelId(ChannelId);
                            }

                            // Built only after the channel id is set, then posted to the system.
                            notificationManager?.Notify(notificationIntId, notificationBuilder.Build());

                            // The popup runs on the UI thread after this method returns, so an
                            // exception raised there is outside this try. It receives the same
                            // lazy product sequence as the intent.
                            Xamarin.Forms.Device.BeginInvokeOnMainThread(() => Resolver.Resolve<IPopupManager>().DisplayNotification(title, notificationMessage, notificationUrlTitle, notificationUrlLink, massNotificationsProductDtos));

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The report carries the exception text together with app and device details read
                // from NetworkManagerGateway.
                ErrorSenderGateway.Send(new ErrorTrackData(NetworkManagerGateway.GetVersion(), NetworkManagerGateway.GetApplicationId(), ex.ToString(), NetworkManagerGateway.GetCountryCode(), NetworkManagerGateway.GetLanguageCode(), NetworkManagerGateway.GetOsVersion(), NetworkManagerGateway.GetDeviceModel(), NetworkManagerGateway.GetDeviceManufacturer()));
            }
        }

        // The method is async void because the overridden callback returns void. HandleNewToken
        // catches its own failures, except the AggregateException it throws when reporting itself
        // fails.
        public override async void OnNewToken(string token)
        {
            base.OnNewToken(token);

            await PushNotificationTokenHandler.HandleNewToken(token, PushNotificationProvider.Firebase);
        }
    }

    /// <summary>
    /// Sends each new push token, tagged with its provider, to the notification service, and logs
    /// and reports any failure.
    /// </summary>
    public static class PushNotificationTokenHandler
    {
        /// <summary>
        /// The field stays null after a failed resolve, so ??= tries resolution again on the next
        /// token.
        /// </summary>
        private static INotificationService _notificationService;

        public static async Task HandleNewToken(string token, PushNotificationProvider provider)
        {
            try
            {
                _notificationService ??= ResolveNotificationService();

                if (_notificationService == null)
                {
                    // Thrown only to reach the catch below, so an unresolved service is logged and
                    // reported like any other failure.
                    throw new Exception("Unable to resolve INotificationServiceProxy");
                }

                await _notificationService.UpdatePushToken(token, provider);
            }
            catch (Exception exception)
            {
                try
                {
                    LogHelper.UpdateSimpleLog($"FirebaseIDService.RegisterToken: {exception}");

                    // The gateway getters are called only once the gateway is initialized; before
                    // that, the failure is only written to the local log.
                    if (NetworkManagerGateway.IsInitialized)
                    {
                        ErrorSenderGateway.Send(new ErrorTrackData(NetworkManagerGateway.GetVersion(),
                            NetworkManagerGateway.GetApplicationId(), exception.ToString(),
                            NetworkManagerGateway.GetCountryCode(), NetworkManagerGateway.GetLanguageCode(),
                            NetworkManagerGateway.GetOsVersion(), NetworkManagerGateway.GetDeviceModel(),
                            NetworkManagerGateway.GetDeviceManufacturer()));
                    }
                    else
                    {
                        LogHelper.UpdateSimpleLog("NetworkManagerGateway not initialized, unable to send exceptions details");
                    }
                }
                catch (Exception anotherException)
                {
                    // A failure while reporting is rethrown carrying both the original and the
                    // secondary exception as inner exceptions.
                    throw new AggregateException($"Unable to send exception details to ErrorSenderGateway. While sending information about exception '{exception.Message}' another exception occured '{anotherException.Message}' (see inner exceptions)", exception, anotherException);
                }
            }
        }

        /// <summary>
        /// Returns null instead of throwing, leaving the caller to decide; the service is resolved
        /// as INotificationServiceProxy and returned as INotificationService.
        /// </summary>
        private static INotificationService ResolveNotificationService()
        {
            try
            {
                return Resolver.Resolve<INotificationServiceProxy>();
            }
            catch (Exception exception)
            {
                LogHelper.UpdateSimpleLog(exception);

                return null;
            }
        }
    }
}

/*
 * Keeps the server's push token current. When Firebase reports a token refresh, the current
 * instance-ID token is sent to the notification service resolved as INotificationServiceProxy.
 * RegisterToken catches every failure and reports it through ErrorSenderGateway, but only when
 * NetworkManagerGateway is initialized. If that reporting itself throws, both exceptions are
 * rethrown together as an AggregateException.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using VelbeVik.Services.Notification;
using DRAVEVIO.DRASALIN.Common.Gateways;
using DRAVEVIO.DRASALIN.Common.Utilities.ErrorTracing;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using Firebase.Iid;

namespace App1
{
    [Service]
    [IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
    public class FirebaseIDService : FirebaseInstanceIdService
    {
        private INotificationService _notificationService;
        public override void OnCreate()
        {
            base.OnCreate();
        }

        protected override void AttachBaseContext(Context @base)
        {
            base.AttachBaseContext(@base);
        }

        // Being async void, any AggregateException from RegisterToken cannot be awaited by a
        // caller. It is raised on the calling context instead.
        public override async void OnTokenRefresh()
        {
            base.OnTokenRefresh();
            await RegisterToken();
        }

        public async Task RegisterToken()
        {
            try
            {
                var token = FirebaseInstanceId.Instance.Token;
                // While _notificationService is null, the proxy is resolved again on every call.
                var notificationService = _notificationService ?? ResolveNotificationService();
                if (notificationService == null)
                {
                    throw new Exception("Unable to resolve INotificationServiceProxy");
                }
                await notificationService.UpdatePushToken(token);
            }
            catch (Exception e)
            {
                try
                {
                    // When the gateway is not initialized, the exception is dropped without being
                    // reported.
                    if (NetworkManagerGateway.IsInitialized)
                    {
                        ErrorSenderGateway.Send(new ErrorTrackData(NetworkManagerGateway.GetVersion(), NetworkManagerGateway.GetApplicationId(), e.ToString()));
                    }
                }
                catch (Exception ex)
                {
                    throw new AggregateException(
                        $"Unable to send exception details to ErrorSenderGateway. While sending information about exception '{e.Message}' another exception occured '{ex.Message}' (see inner exceptions)",
                        e, ex);
                }
            }
        }

        // Resolution errors become null, so RegisterToken throws its own message, which then goes
        // through the reporting path.
        private static INotificationService ResolveNotificationService()
        {
            try
            {
                return Resolver.Resolve<INotificationServiceProxy>();
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}

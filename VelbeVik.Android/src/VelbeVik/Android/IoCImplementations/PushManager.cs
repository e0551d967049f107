using System;
using System.Threading.Tasks;
using DRAVEVIO.DRASALIN.CommunicationModel.Enum;
using ME.Pushy.Sdk;
using VelbeVik.Services.Update.Helpers;
using VelbeVik.Android.NativeServices;
using VelbeVik.Services.Push;

namespace VelbeVik.Android.IoCImplementations
{
    /// <summary>
    /// Registers the device with Pushy and hands the device token to the backend. Initialized
    /// stays false while registration fails, so the caller can try again later.
    /// </summary>
    public class PushManager : IPushManager
    {
        public bool Initialized { get; private set; }

        public async Task Initialize()
        {
            var context = Xamarin.Essentials.Platform.AppContext;
            Pushy.Listen(context);
            try
            {
                // Register blocks on the network, so it runs off the main thread.
                string token = await Task.Run(() => Pushy.Register(context));
                await PushNotificationTokenHandler.HandleNewToken(token, PushNotificationProvider.PushyMe);
                Initialized = true;
            }
            catch (Exception exception)
            {
                LogHelper.UpdateSimpleLog($"PushManager.Initialize: {exception}");
            }
        }
    }
}

/*
 * Wraps the resolved notification service so that a failing registration or profile update is
 * reported rather than thrown. RegisterOrUpdate runs on a thread-pool task, and any exception it
 * raises is sent to the error-tracking gateway together with app and device details. The other
 * methods forward directly to the inner service, so their exceptions reach the caller.
 */
using DRAVEVIO.DRASALIN.Common.Gateways;
using DRAVEVIO.DRASALIN.Common.Utilities.ErrorTracing;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using DRAVEVIO.DRASALIN.CommunicationModel.Enum;
using System;
using System.Threading.Tasks;

namespace VelbeVik.Services.Notification
{
    public class NotificationsServiceProxy : INotificationServiceProxy
    {
        private readonly INotificationService _innerService;

        public NotificationsServiceProxy()
        {
            _innerService = Resolver.Resolve<INotificationService>();
        }

        public async Task RegisterOrUpdate(bool updateInProgress = false)
        {
            await PostAsync(
                async () => {
                    await _innerService.RegisterOrUpdate(updateInProgress);
                },
                (exception) => {
                    TraceException($"Exception during push token registration and or profile update\n {exception}");
                });
        }

        public async Task UpdatePushToken(string newToken, PushNotificationProvider provider)
        {
            await _innerService.UpdatePushToken(newToken, provider);
        }

        public void MarkAsDirty()
        {
            _innerService.MarkAsDirty();
        }

        public Task GetFromTheServerAndSaveLocallyUserProfile(bool updateInProgress = false)
        {
            return _innerService.GetFromTheServerAndSaveLocallyUserProfile(updateInProgress);
        }

        /// <summary>
        /// Sends the exception text together with the version, application id, country, language,
        /// OS version, device model and manufacturer, all read from NetworkManagerGateway.
        /// </summary>
        static void TraceException(string exceptionText)
        {
            ErrorSenderGateway.Send(new ErrorTrackData(
                NetworkManagerGateway.GetVersion(),
                NetworkManagerGateway.GetApplicationId(),
                exceptionText,
                NetworkManagerGateway.GetCountryCode(),
                NetworkManagerGateway.GetLanguageCode(),
                NetworkManagerGateway.GetOsVersion(),
                NetworkManagerGateway.GetDeviceModel(),
                NetworkManagerGateway.GetDeviceManufacturer()));
        }

        /// <summary>
        /// Task.Run moves the work off the calling context. Awaiting it rethrows any failure here,
        /// where the exception goes to exceptionAction, or is swallowed when exceptionAction is
        /// null.
        /// </summary>
        static async Task PostAsync(Func<Task> postFunc, Action<Exception> exceptionAction = null)
        {
            try
            {
                await Task.Run(async () => {
                    await postFunc();
                });
            }
            catch (Exception exception)
            {
                exceptionAction?.Invoke(exception);
            }
        }
    }
}

/*
 * Contract for push registration and the user profile. RegisterOrUpdate and the profile fetch take
 * an updateInProgress flag that defaults to false. UpdatePushToken takes the token with its
 * provider. MarkAsDirty is synchronous.
 */
using System.Threading.Tasks;
using DRAVEVIO.DRASALIN.CommunicationModel.Enum;

namespace VelbeVik.Services.Notification
{
    public interface INotificationService
    {
        Task RegisterOrUpdate(bool updateInProgress = false);

        Task UpdatePushToken(string newToken, PushNotificationProvider provider);

        void MarkAsDirty();

        Task GetFromTheServerAndSaveLocallyUserProfile(bool updateInProgress = false);
    }
}

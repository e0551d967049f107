/*
 * Carries one app installation's device, version, locale, push-notification and profile-preference
 * data as settable properties with no logic. Nullable members such as UserId, RatedTheApp,
 * RejectedAppRating and FilterProducts can be unset, which is distinct from false or zero.
 */
using DRAVEVIO.DRASALIN.CommunicationModel.Enum;

namespace DRAVEVIO.DRASALIN.CommunicationModel
{
    public class AppInstanceDto
    {
        public string DeviceId { get; set; }
        public string AppVersion { get; set; }
        public int? UserId { get; set; }
        public string CountryCode { get; set; }
        public string LanguageCode { get; set; }
        public string PushToken { get; set; }
        public PushNotificationProvider NotificationProvider { get; set; }
        public bool AllowsNotifications { get; set; }
        public bool ReceivesInternalNotifications { get; set; }
        /// <summary>
        /// The last-modified date is kept as a string, so its format is not checked here.
        /// </summary>
        public string UserProfileLastModifiedDate { get; set; }
        public bool? RatedTheApp { get; set; }
        public bool? RejectedAppRating { get; set; }
        public string[] SelectedIndustryKeys { get; set; }
        public string[] Relationship { get; set; }
        //RegisteredTrainings field is for compatibility with older versions of DRASALIN App
        public string RegisteredTrainings { get; set; }
        public string[] SelectedProductGroupKeys { get; set; }
        public bool? FilterProducts { get; set; }
    }
}

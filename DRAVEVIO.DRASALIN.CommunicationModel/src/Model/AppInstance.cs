/*
 * Carries one app installation's state as plain settable properties: device and app version,
 * optional signed-in user, locale, push notification settings, app-rating answers and the user's
 * profile selections.
 */
using DRAVEVIO.DRASALIN.CommunicationModel.Enum;
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Model
{
	[ExcludeFromCodeCoverage]
	public class AppInstance
	{
		public string DeviceId { get; set; }
		public string AppVersion { get; set; }
		/// <summary>
		/// Nullable, so an installation can be stored with no user id at all.
		/// </summary>
		public int? UserId { get; set; }
		public string CountryCode { get; set; }
		public string LanguageCode { get; set; }

		// Push notification
		public string PushToken { get; set; }

		public PushNotificationProvider NotificationProvider { get; set; }

		public bool AllowsNotifications { get; set; }

		public bool ReceivesInternalNotifications { get; set; }

		public string UserProfileLastModifiedDate { get; set; }

		/// <summary>
		/// Nullable, giving three states: true, false and unset.
		/// </summary>
		public bool? RatedTheApp { get; set; }

		public bool? RejectedAppRating { get; set; }

		public string[] SelectedIndustryKeys { get; set; }

		public string[] Relationship { get; set; }

		public string RegisteredTrainings { get; set; }

		public string[] SelectedProductGroupKeys { get; set; }

		public bool? FilterProducts { get; set; }

		public bool IsDistributor { get; set; }
	}
}

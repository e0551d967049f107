/*
 * Records one sent mass notification: the optional user id, the send time and the notification
 * held as a JSON string.
 */
using System;
using System.Diagnostics.CodeAnalysis;
namespace DRAVEVIO.DRASALIN.CommunicationModel.Model.NotificationHistory
{
	[ExcludeFromCodeCoverage]
	public class NotificationHistory
	{
		public int? UserId { get; set; }
		public DateTime SendingDateTime { get; set; }
		public string MassNotificationJson { get; set; }
	}
}

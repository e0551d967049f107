/*
 * Pairs a notification type with identifiers; marked Obsolete with error set to true, so any code
 * referring to it fails to compile.
 */
using DRAVEVIO.DRASALIN.CommunicationModel.Enum;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Model.NotificationHistory
{
	[ExcludeFromCodeCoverage]
	[System.Obsolete("Not use this for now ", error:true)]
	public class NotificationPayload
	{
		public IEnumerable<string> Identifiers { get; set; }
		public NotificationType Type { get; set; }
	}
}

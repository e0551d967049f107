/*
 * Declares identifiers and a notification type; marked obsolete as an error, so any use fails to
 * compile.
 */
using DRAVEVIO.DRASALIN.CommunicationModel.Enum;
using System.Collections.Generic;

namespace DRAVEVIO.DRASALIN.CommunicationModel
{
	[System.Obsolete("Not use this for now ", true)]
	public class NotificationPayloadDto
	{
		public IEnumerable<string> Identifiers { get; set; }
		public NotificationType Type { get; set; }
	}
}

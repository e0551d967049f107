/*
 * Records when a mass notification was sent, a nullable user id, and the notification as JSON.
 */
using System;

namespace DRAVEVIO.DRASALIN.CommunicationModel
{
    public class NotificationHistoryDto
    {
        public int? UserId { get; set; }
        public DateTime SendingDateTime { get; set; }
        public string MassNotificationJson { get; set; }
    }
}

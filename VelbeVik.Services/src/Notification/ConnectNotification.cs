/*
 * Holds the data of one notification: its type, title, message, a link with its title, and the
 * products it refers to.
 */
using DRAVEVIO.DRASALIN.CommunicationModel.Model.MassNotifications;
using System.Collections.Generic;

namespace VelbeVik.Services.Notification
{
    public class ConnectNotification
    {
        /// <summary>
        /// The parameter order puts urlTitle before urlLink. Each argument is assigned straight to
        /// its property, and the products sequence is stored as the same reference that was passed
        /// in.
        /// </summary>
        public ConnectNotification(
            NotificationType notificationType,
            string title,
            string message,
            string urlTitle,
            string urlLink,
            IEnumerable<MassNotificationsProduct> products)
        {
            NotificationType = notificationType;
            Title = title;
            Message = message;
            UrlLink = urlLink;
            UrlTitle = urlTitle;
            Products = products;
        }

        public NotificationType NotificationType { get; set; }
        public string Title { get; set; }
        public string Message { get; set; }
        public string UrlLink { get; set; }
        public string UrlTitle { get; set; }
        public IEnumerable<MassNotificationsProduct> Products { get; set; }
    }
}

/*
 * Describes a mass notification: target country and language, relationship and industry
 * selections, title, body, a link with its title, attached products, excluded providers and
 * filtered devices.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using DRAVEVIO.DRASALIN.CommunicationModel.Enum;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Model.MassNotifications
{
    [ExcludeFromCodeCoverage]
    public class MassNotifications
    {
        public string CountryCode { get; set; }

        public string LanguageCode { get; set; }

        /// <summary>
        /// Selections are strings rather than Relationships or Industries enum values, so any
        /// conversion happens outside this class.
        /// </summary>
        public string[] SelectedRelationships { get; set; }

        public string[] SelectedIndustries { get; set; }

        public string NotificationTitle { get; set; }

        public string NotificationBody { get; set; }

        public string NotificationUrlLink { get; set; }

        public string NotificationUrlTitle { get; set; }

        public IEnumerable<MassNotificationsProduct> Products { get; set; }

        /// <summary>
        /// Uses the same PushNotificationProvider type that MassNotificationsResponse reports per
        /// provider.
        /// </summary>
        public IEnumerable<PushNotificationProvider> ExcludedProviders { get; set; }

        public IEnumerable<string> FilteredDevices { get; set; }
    }
}

/*
 * Reports per-provider entries plus a flag saying whether notification filtering is enabled.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using DRAVEVIO.DRASALIN.CommunicationModel.Enum;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Model.MassNotifications
{
    [ExcludeFromCodeCoverage]
    public class MassNotificationsResponse
    {
        public List<PushProviderInfo> Infos { get; set; }

        public bool FilterNotificationEnabled { get; set; }

        public class PushProviderInfo
        {
            public PushNotificationProvider Type { get; set; }
            /// <summary>
            /// Nullable, so a provider can be listed without a number.
            /// </summary>
            public int? Count { get; set; }
        }
    }
}

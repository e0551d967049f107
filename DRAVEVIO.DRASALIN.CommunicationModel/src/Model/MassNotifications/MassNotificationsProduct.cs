/*
 * Product attached to a mass notification, holding a string CID, a name and an IsPisProduct flag.
 */
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Model.MassNotifications
{
    [ExcludeFromCodeCoverage]
    public class MassNotificationsProduct
    {
        public string CID { get; set; }

        public string Name { get; set; }

        public bool IsPisProduct { get; set; }
    }
}

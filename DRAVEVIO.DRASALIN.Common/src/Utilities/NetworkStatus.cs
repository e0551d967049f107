/*
 * Reachability states: 0 means no network, and the other values name the kind of connection.
 */
namespace DRAVEVIO.DRASALIN.Common.Utilities
{
    public enum NetworkStatus
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaWiFiNetwork = 2,
        ReachableViaUnknownNetwork = 3,
        ReachableViaLAN = 4
    }
}

/*
 * Reports whether the device has a usable network and what kind it is. On API 23 and later, both
 * methods read the active network's capabilities and check its transport types. Earlier versions
 * use ActiveNetworkInfo instead. InternetConnectionStatus first requires IsNetworkAvailable, then
 * maps the first matching transport to a NetworkStatus, checking Wi-Fi, cellular, VPN and Ethernet
 * in that order.
 */
using System;
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using NetworkCapabilities = Android.Net.NetworkCapabilities;
using NetworkStatus = DRAVEVIO.DRASALIN.Common.Utilities.NetworkStatus;

namespace VelbeVik.Android.IoCImplementations.Helpers
{
    public static class Reachability
    {
        /// <summary>
        /// Looked up again on each access; the result is null if the system service can't be cast
        /// to ConnectivityManager.
        /// </summary>
        public static ConnectivityManager ConnectivityManager
        {
            get { return Application.Context.GetSystemService(Context.ConnectivityService) as ConnectivityManager; }
        }

        public static bool IsNetworkAvailable()
        {
            ConnectivityManager connectivityManager = Application.Context.GetSystemService(Context.ConnectivityService) as ConnectivityManager;
            // BuildVersionCodes.M is API 23, where ActiveNetwork and GetNetworkCapabilities are
            // available.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
            {
                var activeNetwork = connectivityManager?.ActiveNetwork;
                if (activeNetwork == null)
                {
                    return false;
                }
                var networkCapabilities = connectivityManager.GetNetworkCapabilities(activeNetwork);
                if (networkCapabilities == null)
                {
                    return false;
                }
                // Only these four transports count, so an active network that uses only another
                // transport, such as Bluetooth, reports false.
                return (networkCapabilities.HasTransport(TransportType.Cellular)) || (networkCapabilities.HasTransport(TransportType.Wifi)) || (networkCapabilities.HasTransport(TransportType.Vpn)) || (networkCapabilities.HasTransport(TransportType.Ethernet));
            }
            // Below API 23, any connected active network counts, whatever its type.
            var activeNetworkInfo = ConnectivityManager.ActiveNetworkInfo;
            if (activeNetworkInfo != null && activeNetworkInfo.IsConnected)
            {
                return true;
            }
            return false;
        }

        public static NetworkStatus InternetConnectionStatus()
        {
            if (IsNetworkAvailable())
            {
                if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
                {
                    // Capabilities are read again here, so they can differ from what
                    // IsNetworkAvailable saw if the network changed in between.
                    var networkCapabilities = ConnectivityManager.GetNetworkCapabilities(ConnectivityManager.ActiveNetwork);

                    if (networkCapabilities == null)
                    {
                        return NetworkStatus.NotReachable;
                    }

                    // Wi-Fi is checked first, so a network with both Wi-Fi and VPN transports
                    // reports Wi-Fi; VPN and Ethernet both map to ReachableViaLAN.
                    if (networkCapabilities.HasTransport(TransportType.Wifi))
                    {
                        return NetworkStatus.ReachableViaWiFiNetwork;
                    }

                    if (networkCapabilities.HasTransport(TransportType.Cellular))
                    {
                        return NetworkStatus.ReachableViaCarrierDataNetwork;
                    }

                    if (networkCapabilities.HasTransport(TransportType.Vpn))
                    {
                        return NetworkStatus.ReachableViaLAN;
                    }

                    if (networkCapabilities.HasTransport(TransportType.Ethernet))
                    {
                        return NetworkStatus.ReachableViaLAN;
                    }
                }
                else
                {
                    var activeNetworkInfo = ConnectivityManager.ActiveNetworkInfo;

                    if (activeNetworkInfo != null)
                    {
                        // Only Wifi and Mobile are mapped; any other connected type falls through
                        // to NotReachable.
                        switch (activeNetworkInfo.Type)
                        {
                            // its a wifi connection
                            case ConnectivityType.Wifi:
                                return NetworkStatus.ReachableViaWiFiNetwork;
                            //its a mobile connection
                            case ConnectivityType.Mobile:
                                return NetworkStatus.ReachableViaCarrierDataNetwork;
                        }
                    }
                }
            }

            // Also reached on API 23 and later when none of the four transports match.
            return NetworkStatus.NotReachable;
        }
    }
}

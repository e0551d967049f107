/*
 * Reports the running platform by parsing Xamarin's platform name into DeviceRuntime, which throws
 * for unmatched names, and an empty redirection URL.
 */
using System;
using VelbeVik.Services.Interfaces;
using VelbeVik.Services.Utilities;
using Xamarin.Forms;

namespace VelbeVik.Utilities
{
    public class AppRuntimeInformation : IAppRuntimeInformation
    {
        public DeviceRuntime DeviceRuntime => (DeviceRuntime)Enum.Parse(typeof(DeviceRuntime), Device.RuntimePlatform);

        public virtual string AppRedirectionUrl => string.Empty;
    }
}

// Stand-in for Microsoft.AppCenter, .Analytics and .Crashes (not served): an analytics service is not rebuilt; this keeps what
// it is given (the secret and services of Start, each tracked event) in memory for whoever looks.
using System;
using System.Collections.Generic;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static string AppSecret { get; private set; }

        public static IReadOnlyList<Type> Services { get; private set; } = Array.Empty<Type>();

        public static void Start(string appSecret, params Type[] services)
        {
            AppSecret = appSecret;
            Services = services;
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        private static readonly List<KeyValuePair<string, IDictionary<string, string>>> TrackedEvents = new List<KeyValuePair<string, IDictionary<string, string>>>();

        public static IReadOnlyList<KeyValuePair<string, IDictionary<string, string>>> Events
        {
            get { lock (TrackedEvents) return TrackedEvents.ToArray(); }
        }

        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            lock (TrackedEvents)
                TrackedEvents.Add(new KeyValuePair<string, IDictionary<string, string>>(name, properties));
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    /// <summary>Named only as a service to start.</summary>
    public static class Crashes
    {
    }
}

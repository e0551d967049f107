/*
 * Turns screen views and user actions into Google Analytics collect URLs and sends them from a
 * background loop. TrackScreen and TrackAction enqueue hits under a lock. The loop started by the
 * constructor peeks at the head hit and removes it only after a successful request. After a
 * failure it waits 10 seconds and retries the same hit. An installation GUID is read from a file
 * in the application path, or created there once, and is sent as the client id of every hit. The
 * BusinessStream setter picks the tracking id.
 */
using DRAVEVIO.DRASALIN.Common.Enums;
using DRAVEVIO.DRASALIN.Common.Gateways;
using DRAVEVIO.DRASALIN.Common.Helper;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace DRAVEVIO.DRASALIN.Common.Utilities.GoogleAnalytics
{
    [ExcludeFromCodeCoverage]
    public class GoogleAnalyticsClient
    {
        /// <summary>
        /// These three strings are the values sent in the cd5 parameter for the user's login state.
        /// </summary>
        private const string NotLoggedInString = "Not logged in";
        private const string InternalString = "Internal";
        private const string ExternalString = "External";

        protected const string AnalyticsInfoFile = "google.analytics.info";
        /// <summary>
        /// Static, so every instance reads the same value, and each constructor call reassigns it
        /// from the file.
        /// </summary>
        protected static string _installationGuid = string.Empty;

        /// <summary>
        /// How long, in milliseconds, the loop sleeps when the queue is empty before it looks
        /// again.
        /// </summary>
        private const int DelayTime = 5000;


        /// <summary>
        /// Stays empty until BusinessStream is set, so hits sent before then carry an empty tid.
        /// </summary>
        private string _trackingId;
        /// <summary>
        /// Guards _items between the tracking calls and the background loop.
        /// </summary>
        private readonly Object _locker = new Object();

        private Queue<GaTrackData> _items;

        /// <summary>
        /// Null while stopped. StartTask creates it and StopTask disposes it and sets it back to
        /// null.
        /// </summary>
        private CancellationTokenSource _cts;
        public BusinessStream BusinessStream
        {
            get
            {
                return _businessStream;
            }

            set
            {
                _businessStream = value;
                // The tracking id is recomputed on every assignment, including when the same value
                // is assigned again.
                SetTrackingIdDependingOnBusinessStream(_businessStream);
            }
        }

        public static string InstallationGuid
        {
            get
            {
                return _installationGuid;
            }
        }

        private BusinessStream _businessStream;

        public GoogleAnalyticsClient()
        {

            _trackingId = string.Empty;

            _items = new Queue<GaTrackData>();
            RestoreOrCreateInstallationGuid();
            // The GUID is restored first so that URLs built by the loop contain it. StartTask is
            // virtual, so a subclass override runs here instead.
            StartTask();
        }

        private void SetTrackingIdDependingOnBusinessStream(BusinessStream businessStream)
        {
            // ElectrificationInfra gets the first id, and every other stream gets the second.
            if (businessStream == BusinessStream.ElectrificationInfra)
            {
                _trackingId = "YOUR-GA-TRACKING-ID-1";
            }
            else
            {
                _trackingId = "YOUR-GA-TRACKING-ID-2";
            }
        }
        private void RestoreOrCreateInstallationGuid()
        {
            var appPath = PathManagerGateway.GetApplicationPath();
            FileSystemGateway.CreateDirectoryIfNotExists(appPath);

            var googleAnalyticsInfoFilePath = Path.Combine(appPath, AnalyticsInfoFile);

            if (FileSystemGateway.FileExists(googleAnalyticsInfoFilePath))
            {
                RestoreInstallationGuid(googleAnalyticsInfoFilePath);
            }
            else
            {
                CreateAndStoreInstallationGuid(googleAnalyticsInfoFilePath);
            }
        }

        private void RestoreInstallationGuid(string path)
        {
            using (var file = FileSystemGateway.GetFile(path))
            using (var streamReader = new StreamReader(file))
            {
                // Only the first line is read. An empty file leaves the GUID null.
                _installationGuid = streamReader.ReadLine();
            }
        }

        private void CreateAndStoreInstallationGuid(string path)
        {
            using (var file = FileSystemGateway.CreateFile(path))
            using (var streamWriter = new StreamWriter(file))
            {
                // The "D" format gives 32 hex digits with hyphens.
                _installationGuid = Guid.NewGuid().ToString("D");
                streamWriter.WriteLine(_installationGuid);
            }
        }

        public virtual void StartTask()
        {
            if (_cts == null)
            {
                _cts = new CancellationTokenSource();
            }

            var token = _cts.Token;

            Task.Run(async () =>
            {
                while (!_cts.IsCancellationRequested)
                {
                    GaTrackData trackData;

                    lock (_locker)
                    {
                        // Peek rather than Dequeue, so the hit stays queued until the send
                        // succeeds or the hit is dropped.
                        trackData = _items.Any() ? _items.Peek() : null;
                    }

                    if (trackData == null)
                    {
                        await Task.Delay(DelayTime, token);
                        continue;
                    }

                    await TryPrepareUrlAndDequeue(trackData, token);
                }
            }, _cts.Token);
        }

        /// <summary>
        /// When the network is not connected, sendingFailed stays false. The hit stays at the head
        /// and the method returns without waiting.
        /// </summary>
        private async Task TryPrepareUrlAndDequeue(GaTrackData trackData, CancellationToken token)
        {
            bool sendingFailed = false;
            try
            {
                if (NetworkManagerGateway.IsConnected())
                {
                    sendingFailed = !await NetworkManagerGateway.GetWithUserAgent(PrepareUrl(trackData));
                    if (!sendingFailed)
                        SafeDequeue();
                }
            }
            catch (Exception)
            {
                // Exceptions from PrepareUrl or from the request count as a failed send.
                sendingFailed = true;
            }

            if (sendingFailed)
            {
                // Above 2000 queued hits, each failure drops the oldest hit. The queue then
                // shrinks by at most one hit per 10-second retry.
                if (_items.Count > 2000)
                {
                    //now its time to start removing items from the queue
                    SafeDequeue();
                }
                await Task.Delay(10000, token);
            }
        }

        private void SafeDequeue()
        {
            lock (_locker)
            {
                _items.Dequeue();
            }
        }

        public virtual string PrepareUrl(GaTrackData data)
        {
            // Uses the default thread culture if one is set, otherwise the UI culture, lowercased:
            // for example "en-US" becomes "en-us".
            var culture = ((System.Globalization.CultureInfo.DefaultThreadCurrentCulture ?? System.Globalization.CultureInfo.CurrentUICulture).Name).ToLower();

            var queueTime = DateTime.UtcNow - data.Time;
            var milliseconds = queueTime.TotalMilliseconds;
            // Queue time is capped so the conversion cannot overflow. A hit tracked 3.5 seconds
            // ago gives qt "3500".
            if (milliseconds > int.MaxValue) milliseconds = int.MaxValue;

            var qt = Convert.ToInt32(milliseconds).ToString();

            var buildVersion = NetworkManagerGateway.GetVersion().Split('.');
            var version = buildVersion[0] + "." + buildVersion[1];

            // Hits without an Action become screen views, and all others become events.
            if (!data.Action.HasValue)
            {
                return PrepareUrlForScreenView(data, culture, qt, version);
            }

            return PrepareUrlForAction(data, culture, qt, version);
        }

        public void StopTask()
        {
            if (_cts == null)
                return;

            _cts.Cancel();
            _cts.Dispose();
            // After this, StartTask can create a new token source and loop.
            _cts = null;
        }

        public virtual void TrackScreen(string userId, string screenName, string cid)
        {
            lock (_locker)
            {
                // Time is the moment of tracking, so qt also counts the time the hit spent waiting
                // in the queue.
                _items.Enqueue(new GaTrackData { UserId = userId, ScreenName = screenName, Time = DateTime.UtcNow, Cid = cid });
            }
        }

        public virtual void TrackAction(string userId, Actions action, string additionalData)
        {
            lock (_locker)
            {
                _items.Enqueue(new GaTrackData { UserId = userId, Time = DateTime.UtcNow, AddidtionalData = additionalData, Action = action });
            }
        }

        /// <summary>
        /// Includes cd3 only for a non-blank Cid and cm1 only for a positive Duration. cd5 is
        /// always sent, and uid is sent only for a logged-in user. aip=1 asks Google Analytics to
        /// anonymize the IP.
        /// </summary>
        private string PrepareUrlForScreenView(GaTrackData data, string culture, string qt, string version)
        {
            var screenName = WebUtility.UrlEncode(data.ScreenName);
            StringBuilder builder = new StringBuilder(string.Format("https://www.google-analytics.com/collect?v=1&ul={3}&tid={2}&an={6}&av={0}&aip=1&cid={4}&t=screenview&cd={1}&ds=app&qt={5}",
                version.Replace(" ", "%20"), screenName, _trackingId, culture, InstallationGuid, qt, WebUtility.UrlEncode(NetworkManagerGateway.GetApplicationName())));


            if (!string.IsNullOrWhiteSpace(data.Cid))
            {
                builder.Append("&cd3=" + WebUtility.UrlEncode(data.Cid));
            }

            if (data.Duration.TotalMilliseconds > 0)
            {
                builder.Append(string.Format("&cm1={0}", Convert.ToInt32(data.Duration.TotalMilliseconds)));
            }

            builder.Append("&cd5=" + WebUtility.UrlEncode(GetUserLoggedInfoString()));

            if (AuthenticationManagerGateway.IsLoggedIn)
            {
                builder.Append("&uid=" + WebUtility.UrlEncode(AuthenticationManagerGateway.AuthenticatedUserId));
            }

            return builder.ToString();
        }

        private string PrepareUrlForAction(GaTrackData data, string culture, string qt, string version)
        {
            // Event hits use the fixed category "User action", and the action text is the
            // description of the Action value.
            StringBuilder builder = new StringBuilder(string.Format("https://www.google-analytics.com/collect?v=1&ul={2}&tid={1}&an={5}&av={0}&aip=1&cid={3}&t=event&ds=app&qt={4}&ec=User+action&ea={6}",
                version.Replace(" ", "%20"), _trackingId, culture, InstallationGuid, qt, WebUtility.UrlEncode(NetworkManagerGateway.GetApplicationName()), WebUtility.UrlEncode(EnumExtensions.GetDescription(data.Action))));

            // Unlike Cid, a whitespace-only value is still sent as el.
            if (!string.IsNullOrEmpty(data.AddidtionalData))
            {
                builder.Append("&el=" + WebUtility.UrlEncode(data.AddidtionalData));
            }

            builder.Append("&cd5=" + WebUtility.UrlEncode(GetUserLoggedInfoString()));

            if (AuthenticationManagerGateway.IsLoggedIn)
            {
                builder.Append("&uid=" + WebUtility.UrlEncode(AuthenticationManagerGateway.AuthenticatedUserId));
            }

            return builder.ToString();
        }

        /// <summary>
        /// The login state is checked before the internal flag, so a user who is not logged in
        /// always reports "Not logged in".
        /// </summary>
        private string GetUserLoggedInfoString()
        {
            if (!AuthenticationManagerGateway.IsLoggedIn)
            {
                return NotLoggedInString;
            }

            if (AuthenticationManagerGateway.IsLoggedInternal)
            {
                return InternalString;
            }

            return ExternalString;
        }
    }
}

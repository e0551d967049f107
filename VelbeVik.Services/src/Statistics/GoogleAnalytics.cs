/*
 * Collects screen and file tracking events in a locked queue and sends them from an endless
 * background loop as Measurement Protocol screenview hits. The constructor reads a
 * per-installation id from a file, or creates that file with a new GUID, and then starts the loop.
 * The loop peeks at the oldest event, sends it when online and removes it. After a failure it
 * keeps the event, trims the queue past 2000 entries and waits 10 seconds. TrackScreen and
 * TrackFile only enqueue under the same lock.
 */
using FileMode = VelbeVik.Services.FileSystem.FileMode;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using VelbeVik.Services.Authentication;
using VelbeVik.Services.Download;
using VelbeVik.Services.FileSystem;
using VelbeVik.Services.Network;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;

namespace VelbeVik.Services.Statistics
{
    public class GoogleAnalytics
    {
        private readonly IAuthenticationManager _authenticationManager;
        /// <summary>
        /// Stays empty if reading or writing the id file fails, and the hits are then sent with an
        /// empty cid.
        /// </summary>
        private readonly string _installationGuid = string.Empty;

        private readonly Queue<TrackData> _items = new Queue<TrackData>();
        private readonly object _locker = new object();

        public GoogleAnalytics(string trackingID, string appName, string appVersion, string appId, string appInstallerId)
        {
            TrackingID = trackingID;
            var applicationPath = Resolver.Resolve<IPathManager>().GetApplicationPath();

            // Any file-system exception is swallowed so tracking can still start.
            try
            {
                var fileSystem = Resolver.Resolve<IFileSystem>();
                var nameFile = Path.Combine(applicationPath, "google.analytics.info");
                if (fileSystem.FileExists(nameFile))
                {
                    using (Stream stream = fileSystem.GetFile(nameFile, FileMode.Open, AccessType.Read))
                    {
                        using (StreamReader sr = new StreamReader(stream))
                        {
                            // Only the first line of the file is used as the id.
                            _installationGuid = sr.ReadLine();
                        }
                    }
                }
                else
                {
                    using (Stream stream = fileSystem.GetFile(nameFile, FileMode.CreateNew, AccessType.Write))
                    {
                        using (StreamWriter sw = new StreamWriter(stream))
                        {
                            // Format "D" gives the 36-character hyphenated GUID, which is written
                            // once and reused on later runs.
                            _installationGuid = Guid.NewGuid().ToString("D");
                            sw.WriteLine(_installationGuid);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            AppName = appName;
            AppVersion = appVersion;
            AppId = appId;
            AppInstallerId = appInstallerId;
            _authenticationManager = Resolver.Resolve<IAuthenticationManager>();

            // The returned task is not kept. The loop never exits, and each instance starts its
            // own loop.
            Task.Factory.StartNew(async () =>
            {
                IDownloadService downloadService = Resolver.Resolve<IDownloadService>();
                INetworkManager networkManager = Resolver.Resolve<INetworkManager>();

                // The version is read once, so the value sent stays fixed for the life of the
                // loop.
                string version = networkManager.GetVersion();

                while (true)
                {
                    TrackData trackDate = null;
                    lock (_locker)
                    {
                        // Peek rather than Dequeue, so the event stays queued until it has been
                        // handled.
                        trackDate = _items.Count > 0 ? _items.Peek() : null;
                    }

                    if (trackDate == null)
                    {
                        // An empty queue is polled every 5 seconds.
                        await Task.Delay(5000);
                        continue;
                    }

                    bool error = false;
                    try
                    {
                        if (networkManager.IsConnected)
                        {
                            string country = "en-us";
                            // The culture name is lowercased, for example "de-DE" becomes "de-de".
                            // The "en-us" default is always overwritten.
                            country = (System.Globalization.CultureInfo.DefaultThreadCurrentCulture ?? System.Globalization.CultureInfo.CurrentUICulture).Name.ToLower();

                            string idTracking = "UA-00000000-0";

                            var diff = DateTime.UtcNow - trackDate.Time;
                            // The queue time is milliseconds since enqueue, so an event queued
                            // 12.5 s ago gives qt=12500. Beyond int range, roughly 24.8 days,
                            // Convert throws and the failure path runs.
                            int milli = Convert.ToInt32(diff.TotalMilliseconds);
                            string qt = milli.ToString();

                            string screenName = WebUtility.UrlEncode(trackDate.ScreenName);
                            // Only spaces in the version are escaped, while the screen name is
                            // fully URL-encoded. The aip=1 parameter requests IP anonymisation.
                            string url = $"https://www.google-analytics.com/collect?v=1&ul={country}&tid={idTracking}&an=DRAVEVIO%20Connect%20Mobile&av={version.Replace(" ", "%20")}&aip=1&cid={_installationGuid}&t=screenview&cd={screenName}&ds=app&qt={qt}";

                            if (!string.IsNullOrWhiteSpace(trackDate.Cid))
                            {
                                url += "&cd3=" + WebUtility.UrlEncode(trackDate.Cid);
                            }

                            // Only file events set Duration, so screen events carry no cm1 metric.
                            if (trackDate.Duration.TotalMilliseconds > 0)
                            {
                                url += string.Format("&cm1={0}", Convert.ToInt32(trackDate.Duration.TotalMilliseconds));
                            }

                            // Adds the user id when a user is logged in.
                            if (_authenticationManager.IsUserLoggedIn)
                            {
                                url += "&uid=" + WebUtility.UrlEncode(_authenticationManager.Uid);
                            }

                            await downloadService.GetWithSpecifiedUserAgentAsync(url, networkManager.UserAgent);
                        }

                        // Runs whether or not the device was connected, so events taken while
                        // offline are dropped without being sent.
                        lock (_locker)
                        {
                            _items.Dequeue();
                        }
                    }
                    catch (Exception)
                    {
                        error = true;
                    }

                    if (!error)
                    {
                        continue;
                    }

                    // Evicts only one old event per failed attempt, keeping the backlog near 2000
                    // while sending keeps failing.
                    if (_items.Count > 2000)
                    {
                        _items.Dequeue();
                    }

                    // Backs off 10 seconds and then retries the same head event.
                    await Task.Delay(10000);
                }
            });
        }

        private string TrackingID { get; }

        private string AppName { get; }

        private string AppVersion { get; }

        private string AppId { get; }

        private string AppInstallerId  { get; }

        /// <summary>
        /// The URL becomes the screen name with a "File: " prefix, and the elapsed time is sent as
        /// the cm1 metric.
        /// </summary>
        internal void TrackFile(string fileName, string urlToDownload, TimeSpan elapsed)
        {
            lock (_locker)
            {
                var data = new TrackData()
                {
                    UserId = "",
                    ScreenName = $"File: {urlToDownload}",
                    Time = DateTime.UtcNow,
                    Duration = elapsed
                };
                _items.Enqueue(data);
            }
        }

        /// <summary>
        /// The enqueue time is recorded as Time, from which the loop later computes the queue time.
        /// </summary>
        public void TrackScreen(string userId, string screenName, string cid)
        {
            lock (_locker)
            {
                var data = new TrackData()
                {
                    UserId = userId,
                    ScreenName = screenName,
                    Time = DateTime.UtcNow,
                    Cid = cid
                };
                _items.Enqueue(data);
            }
        }

        /// <summary>
        /// One queued hit. Time and Duration feed the qt and cm1 parameters.
        /// </summary>
        private class TrackData
        {
            public string UserId { get; set; }

            public string ScreenName { get; set; }

            public DateTime Time { get; set; }

            public string Cid { get; set; }

            public TimeSpan Duration { get; set; }
        }
    }
}

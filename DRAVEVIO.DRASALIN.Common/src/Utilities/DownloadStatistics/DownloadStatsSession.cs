using System;
using System.Collections.Generic;

namespace DRAVEVIO.DRASALIN.Common.Utilities.DownloadStatistics
{
    /// <summary>
    /// Extra values sent with a download statistic.
    /// </summary>
    public class DownStatParamCollection : Dictionary<string, string>
    {
    }

    /// <summary>
    /// One timed download, from CreateAndStartSession to SaveSession.
    /// </summary>
    public class DownloadStatsSession
    {
        public DateTime Start { get; set; } = DateTime.UtcNow;
        public DownStatParamCollection Parameters { get; set; } = new DownStatParamCollection();
    }

    /// <summary>
    /// What the reliable sender queues for one finished session.
    /// </summary>
    public class DownStatDto
    {
        public int? UserId { get; set; }
        public string Country { get; set; }
        public string Language { get; set; }
        public DateTime Start { get; set; }
        public TimeSpan Duration { get; set; }
        public Dictionary<string, string> Parameters { get; set; }
    }
}

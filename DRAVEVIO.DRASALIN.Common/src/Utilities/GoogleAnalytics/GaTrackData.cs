/*
 * Holds one tracked hit. When Action is null, the hit is sent as a screen view, and when Action is
 * set it is sent as an event.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.DRASALIN.Common.Utilities.GoogleAnalytics
{
    [ExcludeFromCodeCoverage]
    public class GaTrackData
    {
        public string UserId { get; set; }
        public string ScreenName { get; set; }
        /// <summary>
        /// Stamped in UTC when tracked, and used later to compute the queue time.
        /// </summary>
        public DateTime Time { get; set; }
        public string Cid { get; set; }
        public TimeSpan Duration { get; set; }
        public Actions? Action { get; set; }
        public string AddidtionalData { get; set; }
    }
}

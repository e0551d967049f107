/*
 * Builds download statistics: a session records its UTC start when it is created, and saving it
 * turns it into a DownStatDto with the elapsed time and the values the three functions give at
 * that moment. The service keeps no list of sessions, so a session that is never saved sends
 * nothing.
 */
using System;
using DRAVEVIO.DRASALIN.Common.Gateways;

namespace DRAVEVIO.DRASALIN.Common.Utilities.DownloadStatistics
{
    /// <summary>
    /// Times sessions and hands each saved one to DownStatSenderGateway. User, country and
    /// language are read when the session is saved.
    /// </summary>
    public class DownloadStatsService : IDownloadStatsService
    {
        /// <summary>
        /// Each function is called again on every SaveSession, so a change between sessions, such
        /// as a new sign-in, shows in the next record; userId may give null.
        /// </summary>
        private readonly Func<int?> _userId;
        private readonly Func<string> _country;
        private readonly Func<string> _language;

        public DownloadStatsService(Func<int?> userId, Func<string> country, Func<string> language)
        {
            _userId = userId;
            _country = country;
            _language = language;
        }

        public DownloadStatsSession CreateAndStartSession()
        {
            return new DownloadStatsSession();
        }

        public DownloadStatsSession CreateAndStartSession(DownStatParamCollection parameters)
        {
            // A null collection becomes an empty one, so Parameters is never null on a session
            // made here.
            return new DownloadStatsSession { Parameters = parameters ?? new DownStatParamCollection() };
        }

        public void SaveSession(DownloadStatsSession session)
        {
            // Duration runs from session.Start to now in UTC, e.g. start 10:00:00 and save
            // 10:00:05 give 5 seconds; the session is not changed, so saving it twice sends two
            // records.
            DownStatSenderGateway.Send(new DownStatDto
            {
                UserId = _userId(),
                Country = _country(),
                Language = _language(),
                Start = session.Start,
                Duration = DateTime.UtcNow - session.Start,
                Parameters = session.Parameters
            });
        }
    }
}

using System;

namespace DRAVEVIO.DRASALIN.Common.Utilities
{
    /// <summary>
    /// Tick runs on every Interval. Init sets the interval before Start.
    /// </summary>
    public interface ITimer
    {
        /// <summary>
        /// Total time in seconds
        /// </summary>
        int TotalTimeInSeconds { get; set; }

        /// <summary>
        /// The period between the time events are raised.
        /// </summary>
        TimeSpan Interval { get; set; }

        /// <summary>
        /// Delegate which is called for every timer tick.
        /// </summary>
        Action Tick { get; set; }

        void Init(TimeSpan interval);
        /// <summary>
        /// Starts the timer.
        /// </summary>
        void Start();

        /// <summary>
        /// Stops the timer.
        /// </summary>
        void Stop();
    }
}

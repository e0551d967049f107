/*
 * Adapts System.Timers.Timer to ITimer. Init creates the timer only once, and Start and Stop do
 * nothing before Init. Each elapsed event adds the interval's seconds to TotalTimeInSeconds and
 * then invokes Tick.
 */
using System;
using DRAVEVIO.DRASALIN.Common.Utilities;
using System.Timers;

namespace VelbeVik.IoCImplementations
{
    public class AndroidTimer : ITimer
    {
        public int TotalTimeInSeconds { get; set; }

        public TimeSpan Interval
        {
            get { return _interval; }
            set
            {
                _interval = value;
                // Setting Interval requires _timer to exist, which is why Init creates the timer
                // before assigning it.
                _timer.Interval = Interval.TotalMilliseconds;
            }
        }

        public Action Tick { set; get; }
        private TimeSpan _interval;
        private Timer _timer;

        public void Init(TimeSpan interval)
        {
            if (_timer != null)
            {
                return;
            }
            _timer = new Timer();
            Interval = interval;
            
            _timer.Elapsed += TimerOnElapsed;
        }

        public void Start()
        {
            _timer?.Start();
        }

        public void Stop()
        {
            _timer?.Stop();
        }

        private void TimerOnElapsed(Object sender, ElapsedEventArgs elapsedEventArgs)
        {
            // The cast truncates, so a 1.5 s interval adds 1 per tick. The event runs on a
            // thread-pool thread, so Tick is not on the UI thread.
            TotalTimeInSeconds += (int)Interval.TotalSeconds;
            Tick?.Invoke();
        }
    }
}

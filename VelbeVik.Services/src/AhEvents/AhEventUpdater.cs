/*
 * Polls for event updates on a two-minute timer and makes sure only one update runs at a time.
 * Ticks are skipped while the update service reports IsDuringUpdate. Each run gets a fresh
 * IAhEventService from the factory delegate. Errors are dropped unless the network is down, in
 * which case a NetworkException is thrown; the tick handler swallows that as well.
 */
using DRAVEVIO.DRASALIN.Common.Utilities;
using VelbeVik.Services.Network;
using VelbeVik.Services.Update;
using System;
using System.Threading.Tasks;

namespace VelbeVik.Services.AhEvents
{
    public class AhEventUpdater : IAhEventUpdater
    {
        private readonly ITimer _timer;
        private readonly Update.IUpdateService _updateService;
        private readonly INetworkManager _networkManager;
        private readonly Func<IAhEventService> _serviceFactoryDelegate;
        private readonly TimeSpan _updateInterval = TimeSpan.FromMinutes(2);
        /// <summary>
        /// Guarded by _updateLocker. It is set inside the lock because the awaited work cannot run
        /// inside a lock block.
        /// </summary>
        private bool _isUpdating;
        private readonly object _updateLocker = new object();

        public AhEventUpdater(
            IUpdateService updateService,
            ITimer timer,
            INetworkManager networkManager,
            Func<IAhEventService> serviceFactoryDelegate)
        {
            _updateService = updateService;
            _networkManager = networkManager;
            _serviceFactoryDelegate = serviceFactoryDelegate;
            _timer = timer;
            // The timer is set up here but only starts ticking after Start is called.
            _timer.Init(_updateInterval);
            _timer.Tick += TimerOnTick;
            _isUpdating = false;
        }

        public void Start()
        {
            _timer.Start();
        }

        public void Stop()
        {
            _timer.Stop();
        }

        /// <summary>
        /// This async void handler catches every exception so that none escapes the timer event.
        /// </summary>
        private async void TimerOnTick()
        {
            if (!_updateService.IsDuringUpdate)
            {
                try
                {
                    await UpdateEvent();
                }
                catch (Exception)
                {
                }
            }
        }

        public async Task UpdateEvent()
        {
            // A call made while another update is running returns at once as a completed task,
            // without waiting for that update.
            lock (_updateLocker)
            {
                if (_isUpdating)
                {
                    return;
                }

                _isUpdating = true;
            }

            var eventService = _serviceFactoryDelegate.Invoke();

            try
            {
                await eventService.UpdateCurrentEventAsync();
            }
            catch (Exception)
            {
                // The error is surfaced only when there is no connection; otherwise it is dropped.
                if (!_networkManager.IsConnected)
                {
                    throw new NetworkException(ErrorSettings.NoInternetConnection);
                }
            }
            finally
            {
                // Runs even when an exception is thrown, so the next tick or call can start an
                // update.
                lock (_updateLocker)
                {
                    _isUpdating = false;
                }
            }
        }
    }
}

/*
 * Schedules a background ad hoc portfolio update one minute after StartSynchronization and also
 * runs one at once on demand. StartSynchronization does nothing unless the user is logged in. If a
 * sync is already running it only sets a queue flag, and if the update service is mid-update it
 * waits for UpdateStateChanged messages and retries. Otherwise it swaps in a fresh cancellation
 * source and starts RunSynchronization, which waits, postpones itself while a portfolio screen is
 * shown, and otherwise calls SynchronizePortfolios. _syncObject guards the flags, while
 * _taskSyncObject guards the token source and task fields. An UpdateFinished message cancels
 * pending work and drops any queued round and subscription.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using VelbeVik.Navigator;
using VelbeVik.Services.Authentication;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.ClientSettings;
using VelbeVik.Services.Download;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Network;
using VelbeVik.Services.Portfolio;
using VelbeVik.Services.Update;
using VelbeVik.Services.Update.Model;
using VelbeVik.Services.Utilities.Messaging;

namespace VelbeVik.VmServices.Portfolio
{
    public class PortfolioSynchronizationService : IPortfolioSynchronizationService
    {
        #region fields

        /// <summary>
        /// Wait in milliseconds before a scheduled round starts its update: 60000 ms is one minute.
        /// </summary>
        private const int SynchronizationDelay = 60000;

        private readonly INavigator _navigator;
        private readonly IMessenger _messenger;
        private readonly IUpdateService _updateService;
        private readonly INetworkManager _networkManager;
        private readonly IUnitOfWorkFactory _unitOfWorkFactory;
        private readonly IAuthenticationManager _authenticationManager;

        private readonly object _syncObject = new object();
        private readonly object _taskSyncObject = new object();
        private CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// Set while an update from either SynchronizePortfolios or SynchronizePortfoliosAsync is
        /// in flight, so StartSynchronization queues instead of starting a second one.
        /// </summary>
        private bool _isSynchronizing;
        /// <summary>
        /// Records a request or a failure during a running round; SynchronizePortfolios consumes it
        /// once at the end to start one more round.
        /// </summary>
        private bool _updateQueued;
        /// <summary>
        /// Lets StartSynchronization avoid registering the UpdateStateChanged handler a second
        /// time.
        /// </summary>
        private bool _subscribed;
        private Task _synchronizationTask;

        #endregion

        #region ctor

        public PortfolioSynchronizationService(INavigator navigator,
                                               IMessenger messenger,
                                               IUpdateService updateService,
                                               INetworkManager networkManager,
                                               IUnitOfWorkFactory unitOfWorkFactory,
                                               IAuthenticationManager authenticationManager)
        {
            _navigator = navigator;
            _messenger = messenger;
            _updateService = updateService;
            _networkManager = networkManager;
            _unitOfWorkFactory = unitOfWorkFactory;
            _authenticationManager = authenticationManager;

            // Any finished update, whatever started it, cancels the waiting round and clears the
            // queue and the UpdateStateChanged subscription.
            _messenger.Subscribe(this, MessageKeys.UpdateFinished, _ =>
            {
                CancelSynchronization();
            });
        }

        #endregion

        #region interface implementations

        public void StartSynchronization()
        {

            if (!_authenticationManager.IsUserLoggedIn)
            {
                return;
            }

            lock (_syncObject)
            {
                // No second task starts here: the running round reads this flag when it ends and
                // schedules the follow-up itself.
                if (_isSynchronizing)
                {
                    _updateQueued = true;
                    return;
                }

                // During another update, OnUpdateStateChanged calls back into this method once
                // IsDuringUpdate turns false.
                if (_updateService.IsDuringUpdate)
                {
                    if (!_subscribed)
                    {
                        SubscribeOnUpdateStateChanged();
                    }
                    return;
                }
            }


            lock (_taskSyncObject)
            {
                // Cancelling the previous source ends a round still in its delay, so a repeated
                // call restarts the one-minute wait rather than adding a parallel one.
                CancelToken();
                _cancellationTokenSource = new CancellationTokenSource();
                var token = _cancellationTokenSource.Token;
                _synchronizationTask = Task.Run(async () => await RunSynchronization(token));
            }
        }

        /// <summary>
        /// Skips both the delay and the login check, and cancels any scheduled round first. The
        /// synchronizing flag makes StartSynchronization calls queue meanwhile, and the finally
        /// block clears it whatever the outcome.
        /// </summary>
        public async Task SynchronizePortfoliosAsync()
        {
            CancelToken();
            lock (_syncObject)
            {
                _isSynchronizing = true;
            }

            _cancellationTokenSource = new CancellationTokenSource();

            try
            {
                await _updateService.UpdateAsync(UpdateType.AdHoc, null, null, _cancellationTokenSource.Token, null, suppressErrorMessages: true);
            }
            catch (OperationCanceledException)
            {
                // This exception is expected, no worry
            }
            finally
            {
                lock (_syncObject)
                {
                    _isSynchronizing = false;
                }
            }
        }

        #endregion

        #region private methods

        /// <summary>
        /// Runs under _syncObject, so it cannot interleave with the flag checks in
        /// StartSynchronization.
        /// </summary>
        private void CancelSynchronization()
        {
            lock (_syncObject)
            {
                _updateQueued = false;
                _messenger.Unsubscribe(this, MessageKeys.UpdateStateChanged);
                _subscribed = false;
                CancelToken();
            }
        }

        private async Task RunSynchronization(CancellationToken token)
        {
            // The scheduled setting is written before the wait, so it reads true during the minute
            // of delay.
            await SetPortfolioUpdateScheduled(true);

            try
            {
                // Cancellation here ends the task quietly through the TaskCanceledException catch
                // below. The wait takes the token of its own start: a sync begun meanwhile has
                // replaced the field with its own.
                await Task.Delay(SynchronizationDelay, token);

                // While a portfolio screen is shown, calling StartSynchronization starts a new
                // one-minute wait instead of updating; the scheduled setting stays true.
                if (_navigator.CurrentView == NavigationTypeKey.Portfolio ||
                    _navigator.CurrentView == NavigationTypeKey.PortfolioContent ||
                    _navigator.CurrentView == NavigationTypeKey.PortfolioPresentation)
                {
                    StartSynchronization();
                    return;
                }

                await SynchronizePortfolios();
            }
            catch (TaskCanceledException) { }
        }

        /// <summary>
        /// Runs for every UpdateStateChanged message; messages arriving while the update is still
        /// running are ignored.
        /// </summary>
        private void OnUpdateStateChanged()
        {
            if (_updateService.IsDuringUpdate)
            {
                return;
            }

            _messenger.Unsubscribe(this, MessageKeys.UpdateStateChanged);
            _subscribed = false;
            StartSynchronization();
        }

        /// <summary>
        /// The source is nulled after disposal so later calls skip it, while a token already handed
        /// to RunSynchronization stays in its cancelled state.
        /// </summary>
        private void CancelToken()
        {
            if (_cancellationTokenSource != null)
            {
                _cancellationTokenSource.Cancel();
                _cancellationTokenSource.Dispose();
                _cancellationTokenSource = null;
            }
        }

        private async Task SynchronizePortfolios()
        {
            lock (_syncObject)
            {
                _isSynchronizing = true;
            }

            var performAnotherUpdate = false;

            try
            {
                // Offline, no update is attempted, but performAnotherUpdate schedules another
                // round, so the update is retried after a further wait.
                if (_networkManager.IsConnected)
                {
                    await _updateService.UpdateAsync(UpdateType.AdHoc, null, null, _cancellationTokenSource.Token, null, suppressErrorMessages: true);
                }
                else
                {
                    performAnotherUpdate = true;
                }
            }
            catch (Exception)
            {
                // A failed update is retried through the queue flag read below.
                _updateQueued = true;
            }

            lock (_syncObject)
            {
                _isSynchronizing = false;

                // Example: a StartSynchronization call during the update set the flag, and
                // clearing it here makes that call produce exactly one further round.
                if (_updateQueued)
                {
                    _updateQueued = false;
                    performAnotherUpdate = true;
                }
            }

            lock (_taskSyncObject)
            {
                _synchronizationTask = null;
            }

            if (performAnotherUpdate)
            {
                // If some other update is running, the next round waits for its end through
                // UpdateStateChanged rather than starting now.
                if (_updateService.IsDuringUpdate)
                {
                    SubscribeOnUpdateStateChanged();
                }
                else
                {
                    StartSynchronization();
                }
            }
            else
            {
                // The setting goes back to false only when no further round is due.
                await SetPortfolioUpdateScheduled(false);
            }
        }

        private void SubscribeOnUpdateStateChanged()
        {
            _subscribed = true;
            _messenger.Subscribe(this, MessageKeys.UpdateStateChanged, _ =>
            {
                OnUpdateStateChanged();
            });
        }

        /// <summary>
        /// Stores the flag as the text of bool.ToString, "True" or "False", replacing any existing
        /// entry; the unit of work is disposed after the write.
        /// </summary>
        private async Task SetPortfolioUpdateScheduled(bool isScheduled)
        {
            using (var uow = _unitOfWorkFactory.Create())
            {
                var settingsRepository = new ClientSettingsRepository(uow);
                await settingsRepository.InsertOrReplace(new ClientSetting(ClientSettingType.IsPortfolioUpdateScheduled, isScheduled.ToString()));
            }
        }

        #endregion
    }
}

/*
 * Drives the page shown after an app update. Once the page is ready, it shows a localized progress
 * status and applies pending database migrations. It then resolves the starting presentation mode
 * for the current branch and switches the navigator to it on the main thread. If any of these
 * steps throws, the exception text is written to App.ExInfo, the app is switched to offline-only
 * mode, and ExInfo is cleared once that switch is queued.
 */
using VelbeVik.Base.GenericViewModel;
using VelbeVik.Navigator;
using VelbeVik.Resources;
using VelbeVik.Services.Language;
using VelbeVik.Services.Portfolio;
using VelbeVik.Services.StartupAndConfig;
using VelbeVik.Services.Tracking;
using VelbeVik.Services.Utilities;
using DRAVEVIO.DRASALIN.Common.Helper.Migrations;
using System;
using System.Threading.Tasks;
using DRAVEVIO.DRASALIN.Common.Helper;
using Xamarin.Forms;
using PresentationMode = VelbeVik.Services.Portfolio.PresentationMode;

namespace VelbeVik.Pages
{
    public class AfterAppUpdateDataUpdatePageModel : ViewModelBase
    {
        private readonly INavigator _navigator;
        private readonly IMigrationDbUpdater _migrationDbUpdater;
        private readonly IApplicationModeResolver _applicationModeResolver;
        private readonly BranchService _branchService;
        private string _defaultStatus;
        private string _status;

        public AfterAppUpdateDataUpdatePageModel(
            INavigator iNavigator,
            IMigrationDbUpdater iMigrationDbUpdater,
            IApplicationModeResolver iApplicationModeResolver,
            BranchService branchService)
        {
            _navigator = iNavigator;
            _migrationDbUpdater = iMigrationDbUpdater;
            _applicationModeResolver = iApplicationModeResolver;
            _branchService = branchService;
        }


        private async Task StartAndMoveToDashboard()
        {
            // Records a failure so that the offline fallback runs after the try/catch has
            // finished.
            var exceptionOccurred = false;
            try
            {
                SetStatuses();

                // Awaited before the mode is resolved: if migration throws, no mode is resolved
                // and the offline fallback is taken.
                await _migrationDbUpdater.ApplyMigrations();

                var defaultUseMode = await _applicationModeResolver.ResolveInitialMode(_branchService.GetBranchName());
                
                ChangeAppMode(defaultUseMode);
            }
            catch (Exception ex)
            {
                App.ExInfo = ex.ToString();
                exceptionOccurred = true;
            }

            if (exceptionOccurred)
            {
                // Any failure in setting the status, migrating or resolving the mode ends in
                // offline-only mode, so the user does not stay on this page.
                ChangeAppMode(PresentationMode.OfflineOnly);
                App.ExInfo = null;
            }
        }

        /// <summary>
        /// Caches the localized default text and shows it through Status, which notifies bindings.
        /// </summary>
        private void SetStatuses()
        {
            _defaultStatus = "DatabaseUpdateInProgress".Localize();
            Status = _defaultStatus;
        }
        
        public string Status
        {
            get { return _status; }
            set
            {
                _status = value;
                RaisePropertyChanged(() => Status);
            }
        }
        
        private void ChangeAppMode(PresentationMode mode)
        {
            // Posted to the main thread, so the call returns before the navigator actually
            // switches modes.
            Device.BeginInvokeOnMainThread(() =>
            {
                _navigator.ChangeApplicationMode(mode);
            });
        }

        /// <summary>
        /// The base gets no task to await: the work continues after OnPageReady returns at its
        /// first await.
        /// </summary>
        protected override async void OnPageReady()
        {
            await StartAndMoveToDashboard();
        }
    }
}

/*
 * Chooses the screen mode the app starts in. A pending database migration gives AppUpdated, an
 * unseen what's-new notice gives WhatsNew, and otherwise the result is Dashboard. If any of these
 * checks throws, it shows an integrity alert, restores the initial database state for the branch,
 * marks a first run, reloads label translations, and returns InitialLoad.
 */
using System;
using System.Threading.Tasks;
using DRAVEVIO.DRASALIN.Common.Helper.Migrations;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.DbInitializer;
using VelbeVik.Services.Interfaces;
using VelbeVik.Services.Label;
using VelbeVik.Services.Language;
using VelbeVik.Services.Portfolio;
using VelbeVik.Services.Utilities.Messaging;
using VelbeVik.Services.WhatsNew;

namespace VelbeVik.Services.StartupAndConfig
{
    public class ApplicationModeResolver : IApplicationModeResolver
    {
        private readonly IUnitOfWorkFactory _unitOfWorkFactory;
        private readonly IDatabaseInitializer _databaseInitializer;
        private readonly IUserCurrentSettings _userCurrentSettings;
        private readonly IPopupManager _popupManager;
        private readonly IWhatsNewService _whatsNewService;
        private readonly IMigrationDbUpdater _migrationDbUpdater;

        /// <summary>
        /// All six dependencies are taken from the global Resolver here, so each must be registered
        /// before this class is constructed.
        /// </summary>
        public ApplicationModeResolver()
        {
            _unitOfWorkFactory = Resolver.Resolve<IUnitOfWorkFactory>();
            _databaseInitializer = Resolver.Resolve<IDatabaseInitializer>();
            _userCurrentSettings = Resolver.Resolve<IUserCurrentSettings>();
            _popupManager = Resolver.Resolve<IPopupManager>();
            _whatsNewService = Resolver.Resolve<IWhatsNewService>();
            _migrationDbUpdater = Resolver.Resolve<IMigrationDbUpdater>();
        }

        public async Task<PresentationMode> ResolveInitialMode(string branchName)
        {
            try
            {
                // Checked first, so a pending migration wins over an unseen what's-new notice.
                if (await _migrationDbUpdater.CheckIfMigrationNeeded())
                {
                    return PresentationMode.AppUpdated;
                }

                if (!_whatsNewService.IsSeen())
                {
                    return PresentationMode.WhatsNew;
                }

                return PresentationMode.Dashboard;
            }
            catch (Exception)
            {
                // Only failures from the checks above reach this recovery path. An exception
                // thrown by the alert, the restore or the label load propagates to the caller.
                await _popupManager.DisplayAlert("IntegrityCheckFailed_Title".Localize(), "IntegrityCheckFailed_Body".Localize(), "OK");

                // in case of db integrity corruption, we make the app reinstall as fresh
                await _databaseInitializer.RestoreInitialState(branchName);
                await _userCurrentSettings.SetFirstRun();
                // Runs after the restore and the first-run flag, so the label loader works against
                // the reset state.
                await LoadLabels();

                return PresentationMode.InitialLoad;
            }
        }

        private async Task LoadLabels()
        {
            // The unit of work is disposed as soon as the loader finishes.
            using (var uow = _unitOfWorkFactory.Create())
            {
                await LabelTranslationsLoader.ReloadTranslationsIfNecessary(uow);
            }
        }
    }
}

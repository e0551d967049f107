/*
 * Decides whether startup is a first run and picks the initial presentation mode, handing
 * non-first-run cases to the resolved IApplicationModeResolver. First-run detection inspects the
 * Navigation table directly: the table's schema tells whether it is updated, and its row count
 * tells whether it is a new install. It also reloads label translations and refreshes the language
 * cache only when new translations were downloaded.
 */
using System.Linq;
using System.Threading.Tasks;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.Interfaces;
using VelbeVik.Services.Label;
using VelbeVik.Services.Language;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Portfolio;

namespace VelbeVik.Services.StartupAndConfig
{
    public class StartupService : IStartupService
    {
        private readonly IUnitOfWorkFactory _unitOfWorkFactory;
        private readonly IUserCurrentSettings _userCurrentSettings;

        public StartupService()
        {
            _userCurrentSettings = Resolver.Resolve<IUserCurrentSettings>();
            _unitOfWorkFactory = Resolver.Resolve<IUnitOfWorkFactory>();
        }

        /// <summary>
        /// Each read opens two units of work and may mark a first run in user settings. Example:
        /// Navigation still has a ParentId column and no rows, so SetFirstRun is called but false
        /// is returned, and startup goes through the mode resolver.
        /// </summary>
        public bool IsFirstRun
        {
            get
            {
                var isDatabaseUpdated = IsDatabaseUpdated();

                bool isNewInstall;
                using (var uow = _unitOfWorkFactory.Create())
                {
                    // An empty Navigation table is treated as a new install.
                    isNewInstall = !uow.AsyncConnection.GetConnection().Query<NavigationItem>("SELECT * FROM Navigation").Any();
                }

                // A table that still has the ParentId column never counts as a first run here,
                // even when it is empty.
                if (!isDatabaseUpdated)
                {
                    if (isNewInstall)
                    {
                        _userCurrentSettings?.SetFirstRun();
                    }

                    return false;
                }

                if (isNewInstall)
                {
                    _userCurrentSettings?.SetFirstRun();
                }

                // With the updated schema, the result is simply whether Navigation is empty.
                return isNewInstall;
            }
        }

        public async Task<PresentationMode> GetInitialMode(string branchName)
        {
            if (IsFirstRun)
            {
                return PresentationMode.InitialLoad;
            }

            // Resolved per call rather than in the constructor.
            var resolver = Resolver.Resolve<IApplicationModeResolver>();
            return await resolver.ResolveInitialMode(branchName);
        }

        private bool IsDatabaseUpdated()
        {
            using (var uow = _unitOfWorkFactory.Create())
            {
                // Counts as updated only when the Navigation table lacks a ParentId column.
                var parentIdColumn = uow.AsyncConnection.GetConnection().GetTableInfo("Navigation").FirstOrDefault(x => x.Name == "ParentId");
                return parentIdColumn == null;
            }
        }

        public async Task LoadLabelsIfNecessary()
        {
            bool wereChangesDownloaded;
            using (var uow = _unitOfWorkFactory.Create())
            {
                wereChangesDownloaded = await LabelTranslationsLoader.ReloadTranslationsIfNecessary(uow);
            }

            // The cache reload happens after the unit of work is disposed, and only if the loader
            // reports downloaded changes.
            if (wereChangesDownloaded)
            {
                var languageTranslationsService = Resolver.Resolve<ILanguageTranslationsService>();
                await languageTranslationsService.ReloadCache(null);
            }
        }
    }
}

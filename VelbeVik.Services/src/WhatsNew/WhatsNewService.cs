/*
 * Decides whether the what's-new content for the running app version has been seen or hidden,
 * keeping the last seen and hidden versions in client settings. The constructor loads the current
 * and stored versions; each mark or reset updates the field and then saves it. Comparisons use
 * AppVersion operators, which look at the major number only.
 */
using System.Threading.Tasks;
using VelbeVik.Services.Base.Repository;
using VelbeVik.Services.ClientSettings;
using VelbeVik.Services.Network;
using VelbeVik.Services.Utilities;

namespace VelbeVik.Services.WhatsNew
{
    public class WhatsNewService : IWhatsNewService
    {
        private readonly INetworkManager _networkManager;
        private readonly IRepositoryFactory _repositoryFactory;
        private AppVersion _seenVersion;
        private AppVersion _hiddenVersion;

        protected AppVersion CurrentVersion;

        public WhatsNewService(INetworkManager networkManager, IRepositoryFactory repositoryFactory)
        {
            _networkManager = networkManager;
            _repositoryFactory = repositoryFactory;
            UpdateValues();
        }

        public virtual bool IsSeen()
        {
            // True when the seen major is at least the current major or the current minor is
            // non-zero: current 5.0 with seen 4.3 gives false, while current 5.2 gives true
            // whatever was seen.
            return _seenVersion >= CurrentVersion || CurrentVersion.Minor != 0;
        }
        public virtual bool IsHidden()
        {
            return _hiddenVersion >= CurrentVersion || CurrentVersion.Minor != 0;
        }

        public async Task MarkAsSeen()
        {
            // Reads the version again instead of using CurrentVersion, and sets the field before
            // saving so IsSeen reflects it at once.
            _seenVersion = new AppVersion(_networkManager.GetVersion());
            await SetSettingType(ClientSettingType.WhatsNewSeenVersion, _seenVersion);
        }

        public async Task MarkAsHidden()
        {
            _hiddenVersion = new AppVersion(_networkManager.GetVersion());
            await SetSettingType(ClientSettingType.WhatsNewHiddenVersion, _hiddenVersion);
        }

        public void UpdateValues()
        {
            CurrentVersion = new AppVersion(_networkManager.GetVersion());
            using (var clientSettingsRepo = _repositoryFactory.Create<IClientSettingsRepository, ClientSetting>())
            {
                // A null string parses to 0.0, which is below any current major above 0.
                _seenVersion = new AppVersion(clientSettingsRepo.GetString(ClientSettingType.WhatsNewSeenVersion, null));
                _hiddenVersion =
                    new AppVersion(clientSettingsRepo.GetString(ClientSettingType.WhatsNewHiddenVersion, null));
            }
        }

        private async Task SetSettingType(ClientSettingType type, AppVersion version)
        {
            using (var clientSettingsRepo = _repositoryFactory.Create<IClientSettingsRepository, ClientSetting>())
            {
                // Stores the "major.minor" text from ToString, which UpdateValues parses back.
                await clientSettingsRepo.InsertOrReplace(new ClientSetting(type, version.ToString()));
            }
        }

        public async Task ResetMarkAsHiddenFlag()
        {
            // Major 0 makes IsHidden false again unless the current major is 0 or the current
            // minor is non-zero.
            _hiddenVersion = new AppVersion("0.0");
            await SetSettingType(ClientSettingType.WhatsNewHiddenVersion, _hiddenVersion);
        }
    }
}

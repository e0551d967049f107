/*
 * Lazily creates a single DownloadStatsService and caches it. The service gets delegates that read
 * the user id, country and language at the moment of use rather than at creation.
 */
using DRAVEVIO.DRASALIN.Common.Gateways.Interfaces;
using DRAVEVIO.DRASALIN.Common.Utilities.DownloadStatistics;
using VelbeVik.Services.Authentication;
using VelbeVik.Services.Interfaces;

namespace VelbeVik.Services.Statistics
{
    public class PortableDownStatsServiceFactory : IDownloadStatsServiceFactory
    {
        private readonly IUserCurrentSettings _userCurrentSettings;
        private readonly IAuthenticationManager _authenticationManager;

        public PortableDownStatsServiceFactory(IUserCurrentSettings userCurrentSettings, IAuthenticationManager authenticationManager)
        {
            _userCurrentSettings = userCurrentSettings;
            _authenticationManager = authenticationManager;
        }

        /// <summary>
        /// A public field, so a caller can preassign the instance that GetInstance returns.
        /// </summary>
        public IDownloadStatsService Instance;

        public IDownloadStatsService GetInstance()
        {
            // The check-then-assign is not locked.
            return Instance ?? (Instance = new DownloadStatsService(() =>
            {
                // A numeric Uid such as "123" gives 123. A non-numeric or null Uid gives null.
                if (int.TryParse(_authenticationManager.Uid, out var v))
                {
                    return v;
                }

                return default(int?);
            }, () => _userCurrentSettings.Country, () => _userCurrentSettings.Language));
        }
    }
}

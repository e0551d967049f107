/*
 * Tracks which business stream the app works in and keeps the choice in user settings. Only a
 * logged-in internal user sees the stored stream; anyone else reads Undefined. Anyone else is also
 * refused when changing to anything but Undefined. Listeners learn of changes through
 * BusinessStreamChanged.
 */
using System;
using System.Threading.Tasks;
using DRAVEVIO.DRASALIN.Common.Enums;
using VelbeVik.Services.Authentication;
using VelbeVik.Services.Interfaces;

namespace VelbeVik.Services.BusinessStream
{
    public class BusinessStreamService : IBusinessStreamService
    {
        private readonly IUserCurrentSettings _userSettings;
        private readonly IAuthenticationManager _authenticationManager;

        /// <summary>
        /// Holds the same value that DefaultBusinessStream returns.
        /// </summary>
        public const DRAVEVIO.DRASALIN.Common.Enums.BusinessStream DefaultBusiness = DRAVEVIO.DRASALIN.Common.Enums.BusinessStream.Undefined;
        
        public BusinessStreamService(IUserCurrentSettings userSettings, IAuthenticationManager authenticationManager)
        {
            _userSettings = userSettings;
            _authenticationManager = authenticationManager;
        }

        /// <summary>
        /// Hides the stored value when no internal user is logged in. With a stored stream and
        /// nobody logged in, this returns Undefined and IsCurrentBusinessDefault is true.
        /// </summary>
        public DRAVEVIO.DRASALIN.Common.Enums.BusinessStream CurrentBusinessStream
        {
            get
            {
                if (!_authenticationManager.IsInternalUserLoggedIn)
                {
                    return DRAVEVIO.DRASALIN.Common.Enums.BusinessStream.Undefined;
                }
                return _userSettings.BusinessStream;
            }
        }

        public DRAVEVIO.DRASALIN.Common.Enums.BusinessStream DefaultBusinessStream => DRAVEVIO.DRASALIN.Common.Enums.BusinessStream.Undefined;

        /// <summary>
        /// Settings are saved only when the value differs, but BusinessStreamChanged is raised on
        /// every successful call, including repeats of the current stream.
        /// </summary>
        public async Task ChangeBusinessStreamAsync(DRAVEVIO.DRASALIN.Common.Enums.BusinessStream businessStream)
        {
            // Undefined is always allowed, so SetDefaultBusinessStreamAsync works while logged
            // out.
            if (businessStream != DRAVEVIO.DRASALIN.Common.Enums.BusinessStream.Undefined &&  !_authenticationManager.IsInternalUserLoggedIn)
            {
                throw new InvalidOperationException("Not logged user can change only to DefaultBusinessStream");
            }

            if (_userSettings.BusinessStream != businessStream)
            {
                _userSettings.BusinessStream = businessStream;
                await _userSettings.SaveAsync(true);
            }

            BusinessStreamChanged?.Invoke(this, EventArgs.Empty);
        }

        public async Task SetDefaultBusinessStreamAsync()
        {
            await ChangeBusinessStreamAsync(DRAVEVIO.DRASALIN.Common.Enums.BusinessStream.Undefined);
        }

        public bool IsCurrentBusinessDefault => CurrentBusinessStream == DRAVEVIO.DRASALIN.Common.Enums.BusinessStream.Undefined;

        public event EventHandler BusinessStreamChanged;
    }
}

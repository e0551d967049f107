/*
 * Puts two static app-wide operations behind an injectable service: clearing the SVG content-item
 * icon cache and recomputing the right-to-left setting from given user settings.
 */
using VelbeVik.Services.Interfaces;
using VelbeVik.Services.StartupAndConfig;
using VelbeVik.Utilities.Image;

namespace VelbeVik.VmServices.AppConstants
{
    public class AppConstantsService : IAppConstantsService
    {
        public void ClearContentItemIconsCache()
        {
            SvgImageProvider.ClearContentItemIconsCache();
        }

        public void ReloadRightToLeftProperty(IUserCurrentSettings userCurrentSettings)
        {
            VelbeVik.AppConstants.IsRightToLeftAction(userCurrentSettings);
        }
    }
}

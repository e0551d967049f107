/*
 * Two synchronous calls: clear the content item icon cache, and reload the right-to-left property
 * from the given user settings.
 */
using VelbeVik.Services.Interfaces;

namespace VelbeVik.Services.StartupAndConfig
{
    public interface IAppConstantsService
    {
        void ClearContentItemIconsCache();
        void ReloadRightToLeftProperty(IUserCurrentSettings userCurrentSettings);
    }
}

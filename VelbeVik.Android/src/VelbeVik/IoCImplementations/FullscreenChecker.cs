/*
 * Fullscreen check that always reports true on Android.
 */
using VelbeVik.Services.Utilities;

namespace VelbeVik.IoCImplementations
{
    public class FullscreenChecker : IFullscreenChecker
    {
        public bool Check()
        {
            return true;
        }
    }
}

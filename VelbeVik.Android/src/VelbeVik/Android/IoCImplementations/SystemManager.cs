using DRAVEVIO.DRASALIN.Common.Utilities;

namespace VelbeVik.Android.IoCImplementations
{
    /// <summary>
    /// Closes the app by finishing its activities.
    /// </summary>
    public class SystemManager : ISystemManager
    {
        public void CloseApplication()
        {
            Xamarin.Essentials.Platform.CurrentActivity?.FinishAffinity();
        }
    }
}

/*
 * Reads the AppsFlyer dev key from the configuration table through a short-lived unit of work,
 * then starts tracking for the current activity's application.
 */
using Com.Appsflyer;
using DRAVEVIO.DRASALIN.Common.Enums;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.Interfaces;
using VelbeVik.Services.StartupAndConfig;

namespace VelbeVik.Android.IoCImplementations
{
    /// <summary>
    /// Starts AppsFlyer tracking with the dev key that the configuration in the database holds.
    /// </summary>
    public class AppsFlyerService : IAppsFlyerService
    {
        public void InitializeAppsFlyer()
        {
            // The unit of work is disposed when the using ends, after StartTracking.
            using (IUnitOfWork uow = Resolver.Resolve<IUnitOfWorkFactory>().Create())
            {
                var repo = new AppConfigRepository(uow);
                AppConfiguration conf = repo.GetByKey(AppConfigKey.AppsFlyerDevKey);

                // Without a configuration row, conf is null and a null key is passed on;
                // CurrentActivity must be set.
                AppsFlyerLib.Instance.StartTracking(Xamarin.Essentials.Platform.CurrentActivity.Application, conf?.Value);
            }
        }
    }
}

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
            using (IUnitOfWork uow = Resolver.Resolve<IUnitOfWorkFactory>().Create())
            {
                var repo = new AppConfigRepository(uow);
                AppConfiguration conf = repo.GetByKey(AppConfigKey.AppsFlyerDevKey);

                // When the configuration row or its value is missing, a placeholder literal is
                // passed instead of a real key.
                AppsFlyerLib.Instance.StartTracking(Xamarin.Essentials.Platform.CurrentActivity.Application,
                    string.IsNullOrEmpty(conf?.Value) ? "YOUR_APPSFLYER_DEV_KEY" : conf.Value);
            }
        }
    }
}

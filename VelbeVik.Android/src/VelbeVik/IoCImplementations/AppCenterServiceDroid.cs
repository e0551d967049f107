/*
 * Reads the App Center key from app settings. CanUseAppCenter is set true only when a non-blank
 * key is found.
 */
using System;
using VelbeVik.Services.AppCenterImp;
using VelbeVik.Android.Helpers;

namespace VelbeVik.IoCImplementations
{
    internal class AppCenterServiceDroid : AppCenterService
    {
        protected override void GetAppCenterId()
        {
            const string APP_CENTER_KEY = "AppCenterKey";
            SettingsHelper settingsHelper = new SettingsHelper();

            try
            {
                AppCenterId = settingsHelper.GetByKey(APP_CENTER_KEY);

                if (string.IsNullOrWhiteSpace(AppCenterId))
                {
                    // A blank key is raised as an exception so that the single catch handles both
                    // a failed lookup and a missing value by disabling App Center.
                    throw new Exception("Missing AppCenter Id");
                }

                CanUseAppCenter = true;
            }
            catch (Exception)
            {
                CanUseAppCenter = false;
            }
        }
    }
}

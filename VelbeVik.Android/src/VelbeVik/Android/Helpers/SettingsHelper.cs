/*
 * Reads a value from the application's manifest meta-data by key. If no non-empty string is
 * stored, it falls back to the integer form, and it throws when the package name is null.
 */
using System;
using Android.App;
using Android.Content.PM;

namespace VelbeVik.Android.Helpers
{
    class SettingsHelper
    {
        public string GetByKey(string key)
        {
            var applicationContext = Application.Context;
            var pkgManager = applicationContext.PackageManager;
            string packageName = applicationContext.PackageName;
            if (packageName == null)
            {
                throw new Exception("Empty PackageName");
            }
            var appInfo = pkgManager.GetApplicationInfo(packageName, PackageInfoFlags.MetaData);
            string value = appInfo.MetaData.GetString(key);
            if (string.IsNullOrEmpty(value))
            {
                // Integer meta-data isn't returned by GetString; a key that is absent in both
                // forms comes back as "0".
                value = appInfo.MetaData.GetInt(key).ToString();
            }
            return value;
        }
    }
}

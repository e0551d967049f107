/*
 * Reads a string by key from the app's manifest meta-data, fetched through the package manager for
 * its own package. It throws when the package name is null.
 */
using System;
using Android.App;
using Android.Content.PM;

namespace VelbeVik.Droid.Helpers
{
    internal class SettingsHelper
    {
        public string GetByKey(string key)
        {
            var packageManager = Application.Context.PackageManager;
            var name = Application.Context.PackageName;
            if (name == null)
            {
                throw new Exception("Empty PackageName");
            }
            var appInfo = packageManager.GetApplicationInfo(name, PackageInfoFlags.MetaData);
            return appInfo.MetaData.GetString(key);
        }
    }
}

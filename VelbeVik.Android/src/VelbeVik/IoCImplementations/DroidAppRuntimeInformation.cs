/*
 * Supplies the app's package name as the redirection URL for the shared runtime information.
 */
using System;

using Android.App;
using Android.Content.PM;
using Android.OS;
using Java.Util;
using VelbeVik.Utilities;
using Plugin.CurrentActivity;

namespace VelbeVik.IoCImplementations
{
    public class DroidAppRuntimeInformation : AppRuntimeInformation
    {
        public override string AppRedirectionUrl => CrossCurrentActivity.Current.AppContext.PackageName;
    }
}

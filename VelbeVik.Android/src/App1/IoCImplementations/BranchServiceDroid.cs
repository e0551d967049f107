/*
 * Reads the branch name, commit id and build number as settings under fixed keys; all three
 * overrides share one private helper that turns any read failure into null.
 */
using System;
using VelbeVik.Android.Helpers;
using VelbeVik.Services.Utilities;

namespace App1.IoCImplementations
{
    class BranchServiceDroid : BranchService
    {
        /// <summary>
        /// Returns null when the stored setting cannot be read, so callers must handle null.
        /// </summary>
        public override string GetBranchName()
        {
            return GetSetting("Branch");
        }

        public override string GetCommitId()
        {
            return GetSetting("CommitId");
        }

        public override string GetBuildNumber()
        {
            return GetSetting("BuildNumber");
        }

        private static string GetSetting(string key)
        {
            // A new SettingsHelper is created on every lookup rather than kept on the instance.
            var settingsHelper = new SettingsHelper();
            try
            {
                return settingsHelper.GetByKey(key);
            }
            catch (Exception)
            {
                // Any exception becomes null here, so GetCommitId and GetBuildNumber can return
                // null too.
                return null;
            }
        }
    }
}

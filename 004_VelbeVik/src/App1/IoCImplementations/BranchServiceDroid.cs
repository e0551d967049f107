using System;
using VelbeVik.Droid.Helpers;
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
            var coded = new SettingsHelper();
            try
            {
                return coded.GetByKey("Branch");
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}

/*
 * Formats a byte count as a short size string with thousand separators: whole bytes below 1024,
 * whole kilobytes below 1 MiB, one decimal place from 1 MiB up to 10 MiB, and whole megabytes from
 * 10 MiB on.
 */
using System;
using System.Globalization;

namespace VelbeVik.Services.Utilities
{
    public static class SizeUtils
    {
        public static string ConvertSize(this long sizeInBytes)
        {
            if (sizeInBytes < 1024L)
            {
                return string.Format(CultureInfo.DefaultThreadCurrentUICulture, "{0:N0} B", sizeInBytes);
            }
            if (sizeInBytes < 1048576L)
            {
                return string.Format(CultureInfo.DefaultThreadCurrentUICulture, "{0:N0} kB", Math.Round(sizeInBytes / 1024d, 0));
            }
            if (sizeInBytes >= 10485760L)
            {
                return string.Format(CultureInfo.DefaultThreadCurrentUICulture, "{0:N0} MB", Math.Round(sizeInBytes / 1048576d, 0));
            }
            // The 1 MiB to 10 MiB range keeps one decimal place, e.g. 1572864 bytes is 1.5 after
            // dividing by 1048576, so the result is "1.5 MB".
            return string.Format(CultureInfo.DefaultThreadCurrentUICulture, "{0:N1} MB", Math.Round(sizeInBytes / 1048576d, 1));
        }
    }
}

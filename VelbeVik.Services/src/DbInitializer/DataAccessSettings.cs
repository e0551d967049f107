/*
 * Persists two flags in the cross-platform settings store, read from CrossSettings.Current on
 * every access. The copy flag is stored as a bool and the restore flag as its string text.
 */
using Plugin.Settings.Abstractions;

namespace VelbeVik.Services.DbInitializer
{
    public static class DataAccessSettings
    {
        const string DatabaseBeingCopiedKey = "DatabaseBeingCopiedKey";
        const string DatabaseRestoredFromPreparedFileKey = "DatabaseRestoredFromPreparedFileKey";

        static ISettings AppSettings => Plugin.Settings.CrossSettings.Current;

        public static bool IsDatabaseBeingCopied
        {
            get => AppSettings.GetValueOrDefault(DatabaseBeingCopiedKey, false);
            set => AppSettings.AddOrUpdateValue(DatabaseBeingCopiedKey, value);
        }

        public static bool DatabaseRestoredFromPreparedFile
        {
            // A missing key gives the empty string, which fails TryParse, so the flag reads false;
            // only a stored text that parses as true, case-insensitively, reads true.
            get => bool.TryParse(AppSettings.GetValueOrDefault(DatabaseRestoredFromPreparedFileKey, string.Empty), out bool value) && value;
            set => AppSettings.AddOrUpdateValue(DatabaseRestoredFromPreparedFileKey, value.ToString());
        }
    }
}

/*
 * Persists a single AppVersionRuntimeModel as a JSON string in the cross-platform settings store
 * under one fixed key. The model records runtime, app version, a crash flag and two rating flags.
 */
using System;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using Newtonsoft.Json;

namespace VelbeVik.Services.Rate
{
    public class AppRuntimeInfo
    {
        /// <summary>
        /// nameof makes the settings key the constant's own name.
        /// </summary>
        private const string AppRuntimeWithVersionKey = nameof(AppRuntimeWithVersionKey);

        private static ISettings AppSettings => Plugin.Settings.CrossSettings.Current;

        public static AppVersionRuntimeModel AppRuntimeWithVersion
        {
            get
            {
                // Each read deserializes a new object and returns null when nothing is stored.
                // Changing a property on the returned instance is not saved until the object is
                // assigned back to this property.
                string jsonString = AppSettings.GetValueOrDefault(AppRuntimeWithVersionKey, String.Empty);
                if (!String.IsNullOrEmpty(jsonString))
                    return JsonConvert.DeserializeObject<AppVersionRuntimeModel>(jsonString);
                return null;
            }
            set { AppSettings.AddOrUpdateValue(AppRuntimeWithVersionKey, JsonConvert.SerializeObject(value)); }
        }
    }

    public class AppVersionRuntimeModel
    {
        public double RuntimeInSeconds { get; set; }
        public string AppVersion { get; set; }
        public bool Crashed { get; set; }
        public bool AppRatedAtInstance { get; set; }
        public bool AppRateRejectedAtInstance { get; set; }
    }
}

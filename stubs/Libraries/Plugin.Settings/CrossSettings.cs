// Stand-in for Xam.Plugins.Settings (not served): CrossSettings.Current is a key-value store kept as JSON in a file in the
// app's data folder (LocalApplicationData, as the app's PathManager names it), so values survive a restart.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        T GetValueOrDefault<T>(string key, T defaultValue);

        bool AddOrUpdateValue<T>(string key, T value);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        /// <summary>The store in the data folder of the app that runs now, as its file holds it.</summary>
        public static ISettings Current => new FileSettings(
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Settings.json"));
    }

    internal class FileSettings : ISettings
    {
        private static readonly object FileLock = new object();
        private readonly string _path;

        public FileSettings(string path)
        {
            _path = path;
        }

        public T GetValueOrDefault<T>(string key, T defaultValue)
        {
            lock (FileLock)
            {
                if (!Load().TryGetValue(key, out var text))
                    return defaultValue;
                return (T)Convert.ChangeType(text, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T), CultureInfo.InvariantCulture);
            }
        }

        public bool AddOrUpdateValue<T>(string key, T value)
        {
            lock (FileLock)
            {
                var values = Load();
                var text = Convert.ToString(value, CultureInfo.InvariantCulture);
                if (values.TryGetValue(key, out var old) && old == text)
                    return false;
                values[key] = text;
                var temp = _path + ".tmp";
                File.WriteAllText(temp, JsonSerializer.Serialize(values));
                File.Move(temp, _path, true);
                return true;
            }
        }

        private Dictionary<string, string> Load() => File.Exists(_path)
            ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(_path)) ?? new Dictionary<string, string>()
            : new Dictionary<string, string>();
    }
}

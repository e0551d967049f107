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
        private static readonly Lazy<ISettings> Settings = new Lazy<ISettings>(() => new FileSettings(
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Settings.json")));

        public static ISettings Current => Settings.Value;
    }

    internal class FileSettings : ISettings
    {
        private readonly string _path;
        private readonly Dictionary<string, string> _values;

        public FileSettings(string path)
        {
            _path = path;
            _values = File.Exists(path)
                ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) ?? new Dictionary<string, string>()
                : new Dictionary<string, string>();
        }

        public T GetValueOrDefault<T>(string key, T defaultValue)
        {
            lock (_values)
            {
                if (!_values.TryGetValue(key, out var text))
                    return defaultValue;
                return (T)Convert.ChangeType(text, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T), CultureInfo.InvariantCulture);
            }
        }

        public bool AddOrUpdateValue<T>(string key, T value)
        {
            lock (_values)
            {
                var text = Convert.ToString(value, CultureInfo.InvariantCulture);
                if (_values.TryGetValue(key, out var old) && old == text)
                    return false;
                _values[key] = text;
                var temp = _path + ".tmp";
                File.WriteAllText(temp, JsonSerializer.Serialize(_values));
                File.Move(temp, _path, true);
                return true;
            }
        }
    }
}

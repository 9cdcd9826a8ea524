// Stand-in for Xam.Plugins.Settings (Plugin.Settings); written from the calls in Velbezo.Core.
// Values are kept in a JSON file under the user's local application data, in a folder named after
// the running program, so they survive a restart.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.Json;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        bool GetValueOrDefault(string key, bool defaultValue);
        int GetValueOrDefault(string key, int defaultValue);
        double GetValueOrDefault(string key, double defaultValue);
        string GetValueOrDefault(string key, string defaultValue);
        DateTime GetValueOrDefault(string key, DateTime defaultValue);

        bool AddOrUpdateValue(string key, bool value);
        bool AddOrUpdateValue(string key, int value);
        bool AddOrUpdateValue(string key, double value);
        bool AddOrUpdateValue(string key, string value);
        bool AddOrUpdateValue(string key, DateTime value);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        public static ISettings Current { get; } = new SettingsImplementation();
    }

    /// <summary>
    /// The values of the file at the current local application data folder are kept in memory,
    /// read again when that folder changes, and every write saves the file.
    /// </summary>
    public class SettingsImplementation : ISettings
    {
        private static readonly object FileLock = new object();
        private static string _loadedPath;
        private static Dictionary<string, string> _values;

        private static string FilePath => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create),
            Assembly.GetEntryAssembly()?.GetName().Name ?? "app",
            "settings.json");

        public bool GetValueOrDefault(string key, bool defaultValue) => Get(key, defaultValue, bool.Parse);
        public int GetValueOrDefault(string key, int defaultValue) => Get(key, defaultValue, s => int.Parse(s, CultureInfo.InvariantCulture));
        public double GetValueOrDefault(string key, double defaultValue) => Get(key, defaultValue, s => double.Parse(s, CultureInfo.InvariantCulture));
        public string GetValueOrDefault(string key, string defaultValue) => Get(key, defaultValue, s => s);
        public DateTime GetValueOrDefault(string key, DateTime defaultValue) => Get(key, defaultValue, s => DateTime.Parse(s, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind));

        public bool AddOrUpdateValue(string key, bool value) => Set(key, value.ToString());
        public bool AddOrUpdateValue(string key, int value) => Set(key, value.ToString(CultureInfo.InvariantCulture));
        public bool AddOrUpdateValue(string key, double value) => Set(key, value.ToString("R", CultureInfo.InvariantCulture));
        public bool AddOrUpdateValue(string key, string value) => Set(key, value);
        public bool AddOrUpdateValue(string key, DateTime value) => Set(key, value.ToString("O", CultureInfo.InvariantCulture));

        private static T Get<T>(string key, T defaultValue, Func<string, T> parse)
        {
            lock (FileLock)
            {
                return Read().TryGetValue(key, out var text) && text != null ? parse(text) : defaultValue;
            }
        }

        private static bool Set(string key, string text)
        {
            lock (FileLock)
            {
                var values = Read();
                values[key] = text;
                Directory.CreateDirectory(Path.GetDirectoryName(_loadedPath));
                File.WriteAllText(_loadedPath, JsonSerializer.Serialize(values));
                return true;
            }
        }

        private static Dictionary<string, string> Read()
        {
            var path = FilePath;
            if (path != _loadedPath)
            {
                _values = File.Exists(path)
                    ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path))
                    : new Dictionary<string, string>();
                _loadedPath = path;
            }
            return _values;
        }
    }
}

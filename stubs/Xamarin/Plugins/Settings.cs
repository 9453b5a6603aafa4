// Stands in for Plugin.Settings (CrossSettings kept in memory).
using System;
using System.Collections.Generic;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        string GetValueOrDefault(string key, string defaultValue, string fileName = null);
        DateTime GetValueOrDefault(string key, DateTime defaultValue, string fileName = null);
        bool AddOrUpdateValue(string key, string value, string fileName = null);
        bool AddOrUpdateValue(string key, DateTime value, string fileName = null);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        public static ISettings Current { get; } = new MemorySettings();
    }

    public class MemorySettings : ISettings
    {
        /// <summary>
        /// Values live only here and vanish when the process ends, whereas Plugin.Settings keeps
        /// them in platform preferences; a fileName becomes just a key prefix.
        /// </summary>
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        private T Get<T>(string key, T defaultValue, string fileName)
        {
            lock (values)
            {
                return values.TryGetValue((fileName ?? "") + "/" + key, out var value) && value is T t ? t : defaultValue;
            }
        }

        private bool Set(string key, object value, string fileName)
        {
            lock (values)
            {
                values[(fileName ?? "") + "/" + key] = value;
            }
            return true;
        }

        public string GetValueOrDefault(string key, string defaultValue, string fileName = null)
        {
            return Get(key, defaultValue, fileName);
        }

        public DateTime GetValueOrDefault(string key, DateTime defaultValue, string fileName = null)
        {
            return Get(key, defaultValue, fileName);
        }

        public bool AddOrUpdateValue(string key, string value, string fileName = null)
        {
            return Set(key, value, fileName);
        }

        public bool AddOrUpdateValue(string key, DateTime value, string fileName = null)
        {
            return Set(key, value, fileName);
        }
    }
}

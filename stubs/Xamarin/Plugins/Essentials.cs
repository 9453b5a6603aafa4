// Stands in for Xamarin.Essentials (Connectivity, Launcher, and SecureStorage kept in memory in place of the device keystore).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        Unknown,
        None,
        Local,
        ConstrainedInternet,
        Internet
    }

    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess { get; set; } = NetworkAccess.Internet;
    }

    public static class Launcher
    {
        public static List<string> Opened { get; } = new List<string>();

        public static Task OpenAsync(Uri uri)
        {
            return OpenAsync(uri.ToString());
        }

        /// <summary>
        /// Only records the uri in Opened; Xamarin.Essentials Launcher opens it on the device.
        /// </summary>
        public static Task OpenAsync(string uri)
        {
            lock (Opened)
            {
                Opened.Add(uri);
            }
            return Task.CompletedTask;
        }
    }

    public static class SecureStorage
    {
        private static readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public static Task<string> GetAsync(string key)
        {
            lock (values)
            {
                return Task.FromResult(values.TryGetValue(key, out var value) ? value : null);
            }
        }

        public static Task SetAsync(string key, string value)
        {
            lock (values)
            {
                values[key] = value;
            }
            return Task.CompletedTask;
        }
    }
}

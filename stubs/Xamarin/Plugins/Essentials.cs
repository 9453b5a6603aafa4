// Stands in for Xamarin.Essentials (Connectivity, Launcher).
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

        public static Task OpenAsync(string uri)
        {
            lock (Opened)
            {
                Opened.Add(uri);
            }
            return Task.CompletedTask;
        }
    }
}

/*
 * Static facade over persisted key-value settings. Each property reads its key with a default and
 * writes through immediately, so values survive app restarts. Only Password uses SecureStorage,
 * and it blocks synchronously on that async API. The admin logout resets several of these values
 * to their empty or "0" defaults.
 */
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using System;
using Xamarin.Essentials;

namespace Solmedex.Helpers
{
    public static class Settings
    {
        /// <summary>
        /// Fetches CrossSettings.Current on every access rather than caching it.
        /// </summary>
        private static ISettings AppSettings
        {
            get
            {
                return CrossSettings.Current;
            }
        }

       
        /// <summary>
        /// Each property uses its own name as the storage key, so renaming a key string loses what
        /// was stored under the old one.
        /// </summary>
        public static string Username
        {
            get
            {
                return AppSettings.GetValueOrDefault("Username", "");
            }
            set
            {
                AppSettings.AddOrUpdateValue("Username", value);
            }
        }

        public static string Password
        {
            get
            {
                // .Result blocks the calling thread until secure storage answers; a missing entry
                // comes back null and is turned into "".
                return SecureStorage.GetAsync("Password").Result ?? "";
            }
            set
            {
                // .Wait blocks until the write finishes. Logout writes "" here rather than
                // removing the entry, so the getter then returns "".
                SecureStorage.SetAsync("Password", value).Wait();
            }
        }

       
        public static string AccessToken
        {
            get
            {
                return AppSettings.GetValueOrDefault("AccessToken", "");
            }
            set
            {
                AppSettings.AddOrUpdateValue("AccessToken", value);
            }
        }

       

        public static string Roles
        {
            get
            {
                return AppSettings.GetValueOrDefault("Roles", "");
            }
            set
            {
                AppSettings.AddOrUpdateValue("Roles", value);
            }
        }

        
        /// <summary>
        /// User_ID defaults to "", unlike the other IDs, which default to "0".
        /// </summary>
        public static string User_ID
        {
            get
            {
                return AppSettings.GetValueOrDefault("User_ID", "");
            }
            set
            {
                AppSettings.AddOrUpdateValue("User_ID", value);
            }
        }

        public static string Customer_ID
        {
            get
            {
                // IDs are kept as strings. Logout writes "0" back, so a cleared Customer_ID reads
                // the same as one never set.
                return AppSettings.GetValueOrDefault("Customer_ID", "0");
            }
            set
            {
                AppSettings.AddOrUpdateValue("Customer_ID", value);
            }
        }

        public static string Company_ID
        {
            get
            {
                return AppSettings.GetValueOrDefault("Company_ID", "0");
            }
            set
            {
                AppSettings.AddOrUpdateValue("Company_ID", value);
            }
        }

        public static string Branch_ID
        {
            get
            {
                return AppSettings.GetValueOrDefault("Branch_ID", "0");
            }
            set
            {
                AppSettings.AddOrUpdateValue("Branch_ID", value);
            }
        }

        public static DateTime AccessTokenExpiration
        {
            get
            {
                // The default is evaluated on each read, so an unset expiration returns the
                // current UTC time and differs from call to call.
                return AppSettings.GetValueOrDefault("AccessTokenExpiration", DateTime.UtcNow);
            }
            set
            {
                AppSettings.AddOrUpdateValue("AccessTokenExpiration", value);
            }
        }

        public static string API_URL
        {
            get
            {
                // Both URLs default to "", so an unset base address reads as an empty string, not
                // null.
                return AppSettings.GetValueOrDefault("API_URL", "");
            }
            set
            {
                AppSettings.AddOrUpdateValue("API_URL", value);
            }
        }

        public static string Web_URL
        {
            get
            {
                return AppSettings.GetValueOrDefault("Web_URL", "");
            }
            set
            {
                AppSettings.AddOrUpdateValue("Web_URL", value);
            }
        }

        public static string MoneyUnit
        {
            get
            {
                // MoneyUnit defaults to "0", while MoneyUnitText falls back to its own fixed text
                // when unset.
                return AppSettings.GetValueOrDefault("MoneyUnit", "0");
            }
            set
            {
                AppSettings.AddOrUpdateValue("MoneyUnit", value);
            }
        }

        public static string MoneyUnitText
        {
            get
            {
                return AppSettings.GetValueOrDefault("MoneyUnitText", "ریال");
            }
            set
            {
                AppSettings.AddOrUpdateValue("MoneyUnitText", value);
            }
        }

        public static string RoleKind
        {
            get
            {
                // Flag-like values such as RoleKind, CanSwitch, ShowType and CanEditProfile are
                // stored as strings defaulting to "0", not as bools.
                return AppSettings.GetValueOrDefault("RoleKind", "0");
            }
            set
            {
                AppSettings.AddOrUpdateValue("RoleKind", value);
            }
        }

        public static string LastMessageID
        {
            get
            {
                // LastMessageID is also kept as a string, defaulting to "0" until something stores
                // a value.
                return AppSettings.GetValueOrDefault("LastMessageID", "0");
            }
            set
            {
                AppSettings.AddOrUpdateValue("LastMessageID", value);
            }
        }

        public static string CanSwitch
        {
            get
            {
                return AppSettings.GetValueOrDefault("CanSwitch", "0");
            }
            set
            {
                AppSettings.AddOrUpdateValue("CanSwitch", value);
            }
        }
        public static string ShowType
        {
            get
            {
                return AppSettings.GetValueOrDefault("ShowType", "0");
            }
            set
            {
                AppSettings.AddOrUpdateValue("ShowType", value);
            }
        }
        public static string CanEditProfile
        {
            get
            {
                return AppSettings.GetValueOrDefault("CanEditProfile", "0");
            }
            set
            {
                AppSettings.AddOrUpdateValue("CanEditProfile", value);
            }
        }

    }
}

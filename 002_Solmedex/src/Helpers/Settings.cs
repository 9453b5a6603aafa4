using Plugin.Settings;
using Plugin.Settings.Abstractions;
using System;
using Xamarin.Essentials;

namespace Solmedex.Helpers
{
    public static class Settings
    {
        private static ISettings AppSettings
        {
            get
            {
                return CrossSettings.Current;
            }
        }

       
        public static string Username
        {
            get
            {
                return AppSettings.GetValueOrDefault("Username", "", null);
            }
            set
            {
                AppSettings.AddOrUpdateValue("Username", value, null);
            }
        }

        public static string Password
        {
            get
            {
                return SecureStorage.GetAsync("Password").Result ?? "";
            }
            set
            {
                SecureStorage.SetAsync("Password", value).Wait();
            }
        }

       
        public static string AccessToken
        {
            get
            {
                return AppSettings.GetValueOrDefault("AccessToken", "", null);
            }
            set
            {
                AppSettings.AddOrUpdateValue("AccessToken", value, null);
            }
        }

       

        public static string Roles
        {
            get
            {
                return AppSettings.GetValueOrDefault("Roles", "", null);
            }
            set
            {
                AppSettings.AddOrUpdateValue("Roles", value, null);
            }
        }

        
        public static string User_ID
        {
            get
            {
                return AppSettings.GetValueOrDefault("User_ID", "", null);
            }
            set
            {
                AppSettings.AddOrUpdateValue("User_ID", value, null);
            }
        }

        public static string Customer_ID
        {
            get
            {
                return AppSettings.GetValueOrDefault("Customer_ID", "0", null);
            }
            set
            {
                AppSettings.AddOrUpdateValue("Customer_ID", value, null);
            }
        }

        public static string Company_ID
        {
            get
            {
                return AppSettings.GetValueOrDefault("Company_ID", "0", null);
            }
            set
            {
                AppSettings.AddOrUpdateValue("Company_ID", value, null);
            }
        }

        public static string Branch_ID
        {
            get
            {
                return AppSettings.GetValueOrDefault("Branch_ID", "0", null);
            }
            set
            {
                AppSettings.AddOrUpdateValue("Branch_ID", value, null);
            }
        }

        public static DateTime AccessTokenExpiration
        {
            get
            {
                return AppSettings.GetValueOrDefault("AccessTokenExpiration", DateTime.UtcNow, null);
            }
            set
            {
                AppSettings.AddOrUpdateValue("AccessTokenExpiration", value, null);
            }
        }

        public static string API_URL
        {
            get
            {
                return AppSettings.GetValueOrDefault("API_URL", "", null);
            }
            set
            {
                AppSettings.AddOrUpdateValue("API_URL", value, null);
            }
        }

        public static string Web_URL
        {
            get
            {
                return AppSettings.GetValueOrDefault("Web_URL", "", null);
            }
            set
            {
                AppSettings.AddOrUpdateValue("Web_URL", value, null);
            }
        }

        public static string MoneyUnit
        {
            get
            {
                return AppSettings.GetValueOrDefault("MoneyUnit", "0", null);
            }
            set
            {
                AppSettings.AddOrUpdateValue("MoneyUnit", value, null);
            }
        }

        public static string MoneyUnitText
        {
            get
            {
                return AppSettings.GetValueOrDefault("MoneyUnitText", "ریال", null);
            }
            set
            {
                AppSettings.AddOrUpdateValue("MoneyUnitText", value, null);
            }
        }

        public static string RoleKind
        {
            get
            {
                return AppSettings.GetValueOrDefault("RoleKind", "0", null);
            }
            set
            {
                AppSettings.AddOrUpdateValue("RoleKind", value, null);
            }
        }

        public static string LastMessageID
        {
            get
            {
                return AppSettings.GetValueOrDefault("LastMessageID", "0", null);
            }
            set
            {
                AppSettings.AddOrUpdateValue("LastMessageID", value, null);
            }
        }

        public static string CanSwitch
        {
            get
            {
                return AppSettings.GetValueOrDefault("CanSwitch", "0", null);
            }
            set
            {
                AppSettings.AddOrUpdateValue("CanSwitch", value, null);
            }
        }
        public static string ShowType
        {
            get
            {
                return AppSettings.GetValueOrDefault("ShowType", "0", null);
            }
            set
            {
                AppSettings.AddOrUpdateValue("ShowType", value, null);
            }
        }
        public static string CanEditProfile
        {
            get
            {
                return AppSettings.GetValueOrDefault("CanEditProfile", "0", null);
            }
            set
            {
                AppSettings.AddOrUpdateValue("CanEditProfile", value, null);
            }
        }

    }
}

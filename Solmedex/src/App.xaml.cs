/*
 * Application entry point. It initializes the tab, shadow and Material UI libraries, starts a
 * background token refresh when a stored access token is close to expiry and the device is online,
 * then shows MainPage. ClearSettings wipes the stored login values. DownloadApp asks the server
 * for an app file name and starts downloading it behind a loading overlay.
 */
using Solmedex.Services;
using Plugin.FirebasePushNotification;
using Plugin.FirebasePushNotification.Abstractions;
using Sharpnado.Tabs;
using System;
using Xamarin.Essentials;
using Sharpnado.Shades;
using XF.Material.Forms;
using System.Threading.Tasks;
using Xamarin.Forms;
using Solmedex.Teacher;
using Solmedex.Staff;
using Solmedex.Student;
using Solmedex.Admin;

namespace Solmedex
{
    public partial class App : Application
    {
        public bool isUserLogin = false;
        public App()
        {
            InitializeComponent();
            Sharpnado.Tabs.Initializer.Initialize(false, false);
            Sharpnado.Shades.Initializer.Initialize(false, false);
            XF.Material.Forms.Material.Init(this);
            if (!string.IsNullOrEmpty(Helpers.Settings.AccessToken))
            {
                // Refreshes when the token expires within the next hour. With expiry at 10:30 UTC
                // and now 09:45, 10:45 > 10:30, so a new token is requested.
                if ((DateTime.UtcNow.AddHours(1)) > Helpers.Settings.AccessTokenExpiration)
                {
                    if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                    {
                        ApiUsers apiUsers = new ApiUsers();
                        // This call is not awaited, so the constructor goes on to set MainPage
                        // while the token request may still be running.
                        apiUsers.GetNewTokenAsync().ConfigureAwait(false);
                    }
                }
            }
            App.Current.MainPage = new MainPage();
        }
        private void Current_OnTokenRefresh(object source, FirebasePushNotificationTokenEventArgs e)
        {

        }
        protected async override void OnStart()
        {
        }
        protected override void OnSleep()
        {
            // Handle when your app sleeps
        }
        protected override void OnResume()
        {
            // Handle when your app resumes
        }

        #region [متد های کمکی]
        /// <summary>
        /// Sets user, token and password to empty strings and the customer, branch and company IDs
        /// to "0". When goMain is true, the root page is replaced with a fresh MainPage.
        /// </summary>
        public static void ClearSettings(bool goMain)
        {
            Helpers.Settings.User_ID = "";
            Helpers.Settings.AccessToken = "";
            Helpers.Settings.Customer_ID = "0";
            Helpers.Settings.Password = "";
            Helpers.Settings.Branch_ID = "0";
            Helpers.Settings.Company_ID = "0";
            if (goMain)
            {
                App.Current.MainPage = new MainPage();
            }
        }
        async Task DownloadApp()
        {
            // With no internet it shows a long toast and returns before any loading page is shown.
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                String msg = "اینترنت شما قطع است";
                DependencyService.Get<IMessage>().LongTime(msg);
                return;
            }
            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                var apiBase = new ApiBase();
                var appFileName = await apiBase.GetAppFileNameAsync();
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                // An empty name means there is nothing to download. Otherwise the URL is Web_URL +
                // "/Files/" + name.
                if (appFileName != "")
                {
                    Helpers.Downloader downloader = new Helpers.Downloader(Helpers.Settings.Web_URL + "/Files/" + appFileName);
                    downloader.StartDownloading(true);
                }
            }
            catch (Exception e)
            {
                // The overlay is hidden here as well, because the exception may be thrown while it
                // is still shown. The exception text is appended to a fixed error message.
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                DependencyService.Get<IMessage>().LongTime("متاسفانه خطایی رخ داده است" + e.Message);
            }
        }

        #endregion
    }
}

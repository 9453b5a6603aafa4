/*
 * Shows the attendance records of one registration, whose ID is passed to the constructor. On the
 * first appearance only, and only with internet access, GetRegAttendance shows a loading overlay,
 * fetches the records with that ID and the stored access token, and binds them to AttendListView.
 * A failure whose message contains 401 pushes the login page; any other failure shows a long error
 * message.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Solmedex.Helpers;
using Solmedex.Model.Views;
using Solmedex.Model;
using Solmedex.Services;
using Xamarin.Essentials;

namespace Solmedex.Student
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegAttend : ContentPage
    {
        bool _firstAppearance = true;
        /// <summary>
        /// Holds the ID given to the constructor; the initial "0" is replaced before any fetch
        /// runs.
        /// </summary>
        string RegID = "0";
        public RegAttend(string regID)
        {
            InitializeComponent();
            RegID = regID;

            // Clears the selection after each tap, so rows act as display entries and do not stay
            // highlighted.
            AttendListView.ItemTapped += (sender, e) =>
            {
                if (e.Item == null)
                    return;
                var view = sender as ListView;
                if (view != null)
                    view.SelectedItem = null;
            };
        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (_firstAppearance)
            {
                _firstAppearance = false;
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    await GetRegAttendance();
                }
                else
                {
                    string ErrMsg = "اینترنت شما قطع است";
                    DependencyService.Get<IMessage>().ShortTime(ErrMsg);
                }
            }
        }
        private async System.Threading.Tasks.Task GetRegAttendance()
        {
            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();

                ApiStudent Service = new ApiStudent();
                List<Attendance> attns = await Service.SelectRegAttendanceAsync(this.RegID, Settings.AccessToken);
                AttendListView.ItemsSource = attns;
                
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
            }
            catch (Exception ex)
            {
                // The overlay is hidden here as well, because the exception skips the hide call at
                // the end of the try block.
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                if (ex.Message.Contains("401"))
                    await Navigation.PushAsync(new Login());
                else
                    DependencyService.Get<IMessage>().LongTime("متاسفانه خطایی رخ داده است");
            }
        }
    }
}

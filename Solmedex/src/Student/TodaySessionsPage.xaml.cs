/*
 * Loads today's class sessions for the signed-in customer and branch, shows them in a list, and
 * lets the student report on each one. The sessions are fetched only on the page's first
 * appearance, and only when the device reports internet access. They go into MySessionList, which
 * both the list view and the tap handler use. Tapping a row asks a yes/no question, sends the
 * answer to the API and replaces that row in the collection. Both network paths wrap their work in
 * the shared loading overlay, and an error whose message contains "401" sends the user to the
 * login page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Solmedex.Model;
using Solmedex.Model.Views;
using Solmedex.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Solmedex.Helpers;
using Xamarin.Essentials;

namespace Solmedex.Student
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TodaySessionsPage : ContentPage
    {

        #region Property

        public string ClassID { get; set; }

        /// <summary>
        /// True only when the fetched list is empty. It raises no change notice, so the XAML
        /// binding picks up a new value only when BindingContext is reassigned.
        /// </summary>
        public bool FooterIsVisible { get; private set; }

        /// <summary>
        /// Null until GetSessions succeeds. Tapped looks rows up in it and writes into it, so a tap
        /// before the load finishes has no collection to search.
        /// </summary>
        public ObservableCollection<ClassSessionStudents> MySessionList { get; private set; }

        #endregion

        #region Private Fields

        /// <summary>
        /// Keeps OnAppearing from reloading each time the page comes back into view.
        /// </summary>
        private bool _firstAppearance = true;

        #endregion

        #region Constructor
        public TodaySessionsPage()
        {
            InitializeComponent();
        }


        #endregion

        #region MyEvents

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            if (_firstAppearance)
            {
                // The flag is cleared before the connectivity check, so if the first appearance is
                // offline, this page instance never retries the load.
                _firstAppearance = false;

                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    await GetSessions();
                }
                else
                {
                    string txt = "اینترنت شما قطع است";
                    DependencyService.Get<IMessage>().ShortTime(txt);
                }
            }
        }

        #endregion

        #region MyMethod

        /// <summary>
        /// Fetches today's sessions, wraps them in a new ObservableCollection and binds it to the
        /// list. Any exception hides the overlay and either opens the login page or shows an error
        /// toast.
        /// </summary>
        private async Task GetSessions()
        {
            try
            {
                // A fresh loading page is built on every call and shown until the request
                // finishes.
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();

                ApiStudent api = new ApiStudent();

                List<ClassSessionStudents> _lst = await api.SelectTodaySessionsAsync(Settings.Customer_ID, Settings.Branch_ID, Settings.AccessToken);

                MySessionList = new ObservableCollection<ClassSessionStudents>(_lst);

                // For example, zero sessions gives Count 0, so the empty-list footer is shown.
                // With three sessions it stays hidden.
                FooterIsVisible = _lst.Count == 0;

                // The list view's source is set on the UI thread because this code runs after an
                // await.
                Device.BeginInvokeOnMainThread(() =>
                {
                    SessionsListView.ItemsSource = MySessionList;
                });

                // Setting the context to null and then back to this makes every binding re-read
                // properties such as FooterIsVisible, which have no change notification.
                BindingContext = null;
                BindingContext = this;

                DependencyService.Get<ILodingPageService>().HideLoadingPage();
            }
            catch (Exception ex)
            {
                // The overlay is hidden on the error path too, so a failed request does not leave
                // it on screen.
                DependencyService.Get<ILodingPageService>().HideLoadingPage();

                // Authorization failures are recognised only by "401" appearing somewhere in the
                // exception message text.
                if (ex.Message.Contains("401"))
                {
                    // login
                    await Navigation.PushAsync(new Login());
                }
                else
                {
                    DependencyService.Get<IMessage>().LongTime("متاسفانه خطایی رخ داده است");
                }
            }
        }

        /// <summary>
        /// Handles a tap on a session row. It asks whether the session took place, sends "1" or "0"
        /// for that session id, and on success updates the matching row.
        /// </summary>
        private async void Tapped(object sender, ItemTappedEventArgs e)
        {
            ClassSessionStudents session = e.Item as ClassSessionStudents;

            // Clearing the selection removes the highlight and lets the same row be tapped again.
            if (sender is ListView)
            {
                ((ListView)sender).SelectedItem = null;
            }

            var result = await DisplayAlert("اخطار", "آیا جلسه " + session.Course_Name + " برگزار شد؟", "بله", "خیر");

            // "Yes" maps to "1" and "No" maps to "0". Both answers are sent, so declining still
            // reaches the server.
            string sessionCheck = result ? "1" : "0";

            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();

                ApiStudent api = new ApiStudent();

                var responseMessage = await api.SessionConfirmAsync(session.ClassSessions_ID.ToString(), sessionCheck, Settings.AccessToken);

                if (responseMessage.IsSuccessStatusCode)
                {
                    // Looks up the row by ClassSessions_ID instead of by reference, so the write
                    // below targets the item currently in the collection.
                    ClassSessionStudents existing = MySessionList.FirstOrDefault(x => x.ClassSessions_ID == session.ClassSessions_ID);

                    if (existing != null)
                    {
                        // The confirmed flag is set on the tapped object, and that object is then
                        // stored back at the matching position.
                        session.ClassSessions_StudentConfirmed = result;

                        var index = MySessionList.IndexOf(existing);

                        // Assigning by index raises a Replace notification on the
                        // ObservableCollection. This makes the list view redraw the row even when
                        // the stored object is the same instance.
                        MySessionList[index] = session;
                    }
                }
                else
                {
                    // Shown when the server answers with a non-success status. In that case the
                    // row is left unchanged.
                    DependencyService.Get<IMessage>().ShortTime("عملیات مورد نظر متاسفانه به علت بروز خطا انجام نشد");
                }

                DependencyService.Get<ILodingPageService>().HideLoadingPage();
            }
            catch (Exception ex)
            {
                DependencyService.Get<ILodingPageService>().HideLoadingPage();

                if (ex.Message.Contains("401"))
                {
                    // login
                    await Navigation.PushAsync(new Login());
                }
                else
                {
                    // Unlike the other error toasts, this one appends the exception message text.
                    DependencyService.Get<IMessage>().ShortTime("متاسفانه خطایی رخ داده است" + ex.Message);
                }
            }

        }


        #endregion

    }
}

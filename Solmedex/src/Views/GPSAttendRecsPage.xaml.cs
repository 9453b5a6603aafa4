/*
 * Lists one day's attendance records for the signed-in customer and branch, as fetched from the
 * server. The constructor shows today in entDate. OnAppearing loads the records for regDate when
 * the device has internet, and otherwise shows a short message. Picking a new date in
 * TapDatePicker_Tapped updates regDate and entDate and loads again. GetAttends is the only path to
 * the server: it shows a loading page, fills AttendListView, sets FooterIsVisible for an empty
 * day, and opens Login when the error message contains 401.
 */
#pragma warning disable 1591

namespace Solmedex.Views {
    using System;
    using System.Collections.Generic;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    
    [global::Xamarin.Forms.Xaml.XamlFilePathAttribute("Views\\GPSAttendRecsPage.xaml")]
    public partial class GPSAttendRecsPage : global::Xamarin.Forms.ContentPage {
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private global::Xamarin.Forms.StackLayout stackDate;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private global::Solmedex.CustomRenders.MyEntry entDate;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private global::Xamarin.Forms.ListView AttendListView;
        
        /// <summary>
        /// True only when the last load returned zero records. Setting it raises no change
        /// notification, so GetAttends rebinds the whole page to make bindings pick up the new
        /// value.
        /// </summary>
        public bool FooterIsVisible { get; private set; }

        /// <summary>
        /// The day whose records are loaded. It starts at construction time and then keeps the last
        /// picked day, so coming back to the page reloads that day rather than today.
        /// </summary>
        System.DateTime regDate = DateTime.Now;

        public GPSAttendRecsPage()
        {
            InitializeComponent();
            entDate.Text = Helpers.GlobalFunctions.PersianDate(DateTime.Now.Date);

            AttendListView.ItemTapped += (sender, e) =>
            {
                // Taps that carry no item are ignored; otherwise the selection is cleared so the
                // tapped row does not stay highlighted.
                if (e.Item == null) return;
                ListView lv = sender as ListView;
                if (lv != null)
                    lv.SelectedItem = null;
            };
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            if (Xamarin.Essentials.Connectivity.NetworkAccess == Xamarin.Essentials.NetworkAccess.Internet)
            {
                await GetAttends(regDate);

            }
            else
            {
                string msg = "اینترنت شما قطع است";
                DependencyService.Get<IMessage>().ShortTime(msg);
            }
        }

        private async System.Threading.Tasks.Task GetAttends(DateTime date)
        {
            try
            {
 
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();

                Services.ApiCustomer custApi = new Services.ApiCustomer();
                // Only the date part reaches the server, as eight digits (four for the year, two
                // for the month, two for the day), so the time of day stored in regDate has no
                // effect on the query.
                List<Model.Tables.App_Attendance> records = await custApi.SelectAllAppAttendanceAsync(Helpers.Settings.Branch_ID, Helpers.Settings.Customer_ID, date.ToString("yyyyMMdd"), "no", Helpers.Settings.AccessToken);

                AttendListView.ItemsSource = records;

                FooterIsVisible = records.Count == 0;

                // Assigning null first makes every binding re-read its source; assigning the same
                // object again would not.
                this.BindingContext = null;
                this.BindingContext = this;
                DependencyService.Get<ILodingPageService>().HideLoadingPage();

            }

            catch (Exception ex)
            {
                // Hidden here too, because an exception thrown by the API call skips the hide at
                // the end of the try block.
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                if (ex.Message.Contains("401"))
                {

                    await Navigation.PushAsync(new Login());
                }
                else
                {
                    DependencyService.Get<IMessage>().LongTime("متاسفانه خطایی رخ داده است" + ex.Message);
                }
            }
        }

        private async void TapDatePicker_Tapped(object sender, EventArgs e)
        {
            // Does nothing while entDate is empty or null, because its text is parsed to give the
            // picker its starting date.
            if (entDate.Text != "" && entDate.Text != null)
            {
                MyDatePicker mdp = new MyDatePicker(Helpers.GlobalFunctions.ConvertPersianDate(entDate.Text));
                var pickedDate = await mdp.Show();
                // Keeps the picked day but takes the hour, minute and second from the current
                // clock.
                regDate = new DateTime(pickedDate.Year, pickedDate.Month, pickedDate.Day, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
                entDate.Text = Helpers.GlobalFunctions.PersianDate(pickedDate);

                await GetAttends(regDate);
            };
        }

    }
}

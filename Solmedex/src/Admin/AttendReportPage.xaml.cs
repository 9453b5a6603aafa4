/*
 * Shows the attendance records for one day, starting with today and reloading whenever the user
 * picks another date. The entry holds the date as Persian calendar text. TapDatePicker_Tapped
 * converts that text back to a DateTime for the picker, writes the picked date back into the entry
 * and calls GetAttends. GetAttends sends the date as eight digits, fills the list and sets
 * FooterIsVisible when nothing came back.
 */
using Solmedex.Helpers;
using Solmedex.Services;
using Solmedex.Views;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Solmedex.Admin
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AttendReportPage : ContentPage
    {
        private bool _firstAppearance = true;
        /// <summary>
        /// True when the last load returned no records. It is read through the page itself, which
        /// becomes its own BindingContext.
        /// </summary>
        public bool FooterIsVisible { get; private set; }

        public AttendReportPage()
        {
            InitializeComponent();
            entDate.Text = GlobalFunctions.PersianDate(DateTime.Now);
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (_firstAppearance)
            {
                _firstAppearance = false;
                // Only the first appearance loads here; later loads come from the date picker.
                await GetAttends(DateTime.Now.Date);
            }
        }

        private async Task GetAttends(DateTime date)
        {
            // Connectivity is checked on every load, so a date change made offline only shows a
            // message.
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                DependencyService.Get<IMessage>().ShortTime("اینترنت شما قطع است");
                return;
            }
            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                ApiAdmin apiAdmin = new ApiAdmin();
                // The date is formatted as year, month and day digits with no separators, for
                // example year 2024, month 3, day 5 gives "20240305".
                var records = await apiAdmin.SelectCompanyAttendanceAsync(Settings.Company_ID, date.ToString("yyyyMMdd"), Settings.AccessToken);
                AttendListView.ItemsSource = records;
                FooterIsVisible = records.Count == 0;
                // FooterIsVisible raises no change notification. Clearing and then reassigning
                // BindingContext makes the bindings read it again.
                BindingContext = null;
                BindingContext = this;
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
            }
            catch (Exception ex)
            {
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                if (ex.Message.Contains("401"))
                {
                    await Navigation.PushAsync(new Login());
                }
                else
                {
                    DependencyService.Get<IMessage>().LongTime("متاسفانه خطایی رخ داده است");
                }
            }
        }

        private async void TapDatePicker_Tapped(object sender, EventArgs e)
        {
            // The picker starts from the entry's text, which ConvertPersianDate parses as
            // year/month/day. The entry must therefore keep the format PersianDate writes.
            MyDatePicker mdp = new MyDatePicker(GlobalFunctions.ConvertPersianDate(entDate.Text));
            var pickedDate = await mdp.Show();
            entDate.Text = GlobalFunctions.PersianDate(pickedDate);
            await GetAttends(pickedDate);
        }
    }
}

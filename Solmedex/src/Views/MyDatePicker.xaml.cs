/*
 * Presents a popup Persian-calendar date picker made of three lists for year, month and day, and
 * returns the chosen Gregorian DateTime through Show. The Pr* properties hold the Persian year,
 * month and day being edited. Each list selection updates one of them, rebuilds the day list when
 * the month length can change, and converts the three parts back into SelectedDate. It then
 * re-selects and scrolls all three lists to match. OnAppearing and the today button derive the Pr*
 * values from SelectedDate, so SelectedDate has to be set before the page appears. The confirm
 * button closes the popup and completes Show with SelectedDate.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using Solmedex.Helpers;
using Solmedex.Model.MyDate;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Solmedex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyDatePicker : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// YearList and MonthList are built once in the constructor; DayList is rebuilt on
        /// appearing, on each year or month selection, and by the today button.
        /// </summary>
        public List<YearModel> YearList { get; private set; }
        public List<DayModel> DayList { get; private set; }
        public List<MonthModel> MonthList { get; private set; }

        /// <summary>
        /// Persian calendar parts of the date being edited; CalcNewDate combines them into
        /// SelectedDate.
        /// </summary>
        public int PrYear { get; private set; }
        public int PrMonth { get; private set; }
        public int PrDayOfMonth { get; private set; }
        public string PrDayOfWeek { get; private set; }
        public string PersianDate { get; private set; }

        public DateTime SelectedDate { get; private set; }
        /// <summary>
        /// Completed only by the confirm button, with SelectedDate.
        /// </summary>
        private TaskCompletionSource<DateTime> _tcs;

        public MyDatePicker()
        {
            InitializeComponent();
            InitDatePicker();
            // The page binds to its own properties.
            BindingContext = this;
        }

        public MyDatePicker(DateTime? CurrentDate) : this()
        {
            // A null argument starts the picker on today's date with the time stripped; a given
            // value is used as is.
            SelectedDate = CurrentDate == null ? DateTime.Now.Date : CurrentDate.Value;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The Pr* values must be set before InitDayList, which sizes the day list from PrMonth
            // and PrYear, and before ScrollToDates, which looks them up in the lists.
            PersianDate = GlobalFunctions.PersianDate(SelectedDate);
            PersianCalendar myPersianCalendar = new PersianCalendar();
            PrDayOfMonth = myPersianCalendar.GetDayOfMonth(SelectedDate);
            PrDayOfWeek = GlobalFunctions.PersianDayOfWeek(SelectedDate);
            PrMonth = myPersianCalendar.GetMonth(SelectedDate);
            PrYear = myPersianCalendar.GetYear(SelectedDate);
            lblSelectedDateLong.Text = GlobalFunctions.PersianDateLong(SelectedDate);
            lblSelectedDate.Text = PersianDate;
            InitDayList();
            ScrollToDates();
        }

        private void ScrollToDates()
        {
            // Each lookup relies on the current value being present in its list: years 1300 to
            // 1500, months 1 to 12, and days up to the current month length.
            var Selected_year_index = YearList.FindIndex(x => x.YearNumber == PrYear);
            var Selected_month_index = MonthList.FindIndex(x => x.MonthNumber == PrMonth);
            var Selected_day_index = DayList.FindIndex(x => x.DayNumber == PrDayOfMonth);

            lstYear.SelectedItem = YearList[Selected_year_index];
            lstMonth.SelectedItem = MonthList[Selected_month_index];
            lstDay.SelectedItem = DayList[Selected_day_index];

            // Puts each selected entry at the top of its list, with animation.
            lstYear.ScrollTo(lstYear.SelectedItem, ScrollToPosition.Start, true);
            lstMonth.ScrollTo(lstMonth.SelectedItem, ScrollToPosition.Start, true);
            lstDay.ScrollTo(lstDay.SelectedItem, ScrollToPosition.Start, true);
        }

        private void InitDatePicker()
        {
            YearList = new List<YearModel>();
            // Covers Persian years 1300 through 1500 inclusive, 201 entries.
            for (int i = 1300; i < 1501; i++)
            {
                YearList.Add(new YearModel { YearNumber = i });
            }
            lstYear.ItemsSource = YearList;

            MonthList = new List<MonthModel>();
            for (int i = 1; i <= 12; i++)
            {
                MonthList.Add(new MonthModel { MonthNumber = i });
            }
            lstMonth.ItemsSource = MonthList;
        }

        private void InitDayList()
        {
            int day_count = 0;

            // Persian months 1 to 6 get 31 days and months 7 to 11 get 30; month 12 gets 30 days
            // when PersianCalendar.IsLeapYear reports a leap year and 29 otherwise.
            if (PrMonth <= 6)
            {
                day_count = 31;
            }
            else if (PrMonth > 6 && PrMonth <= 11)
            {
                day_count = 30;
            }
            else if (PrMonth == 12)
            {
                var myPersianCalendar = new PersianCalendar();
                if (myPersianCalendar.IsLeapYear(PrYear))
                {
                    day_count = 30;
                }
                else
                {
                    day_count = 29;
                }
            }

            DayList = new List<DayModel>();
            for (int i = 1; i <= day_count; i++)
            {
                DayList.Add(new DayModel { DayNumber = i });
            }
            lstDay.ItemsSource = DayList;

            // If the kept day does not exist in the new month, day 1 is selected instead; for
            // example, day 31 after switching to month 8, whose list has 30 days. PrDayOfMonth
            // itself is not changed here.
            if (PrDayOfMonth <= day_count)
            {
                var Selected_day_index = DayList.FindIndex(x => x.DayNumber == PrDayOfMonth);
                lstDay.SelectedItem = DayList[Selected_day_index];
            }
            else
            {
                lstDay.SelectedItem = DayList[0];
            }
        }

        private void CalcNewDate()
        {
            // Builds a zero-padded year/month/day string for ConvertPersianDate; for example, year
            // 1402, month 3 and day 7 give 1402/03/07.
            string PersianDateString = PrYear.ToString() + "/" + PrMonth.ToString("00") + "/" + PrDayOfMonth.ToString("00");
            try
            {
                // If conversion throws, the exception is swallowed, and SelectedDate and both
                // labels keep their previous values.
                SelectedDate = GlobalFunctions.ConvertPersianDate(PersianDateString);
                lblSelectedDateLong.Text = GlobalFunctions.PersianDateLong(SelectedDate);
                lblSelectedDate.Text = PersianDateString;
            }
            catch (Exception)
            {

            }
        }

        private void LstYear_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            PrYear = (lstYear.SelectedItem as YearModel).YearNumber;
            // The year decides month 12's length, so the day list is rebuilt before the date is
            // recomputed.
            InitDayList();
            CalcNewDate();
            ScrollToDates();
        }

        private void LstMonth_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            PrMonth = (lstMonth.SelectedItem as MonthModel).MonthNumber;
            // A new month can have a different day count, so the day list is rebuilt first.
            InitDayList();
            CalcNewDate();
            ScrollToDates();
        }

        private void LstDay_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Picking a day cannot change any list length, so only the date is recomputed.
            PrDayOfMonth = (lstDay.SelectedItem as DayModel).DayNumber;
            CalcNewDate();
            ScrollToDates();
        }

        private async void Button_Clicked(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync(true); // pop page

            // Show receives SelectedDate after the popup has closed.
            _tcs?.SetResult(SelectedDate);
        }

        private void Button_Clicked_1(object sender, EventArgs e)
        {
            // Resets to today and repeats the OnAppearing steps so that the labels and lists
            // follow.
            SelectedDate = DateTime.Now.Date;
            PersianDate = GlobalFunctions.PersianDate(SelectedDate);
            PersianCalendar myPersianCalendar = new PersianCalendar();
            PrDayOfMonth = myPersianCalendar.GetDayOfMonth(SelectedDate);
            PrDayOfWeek = GlobalFunctions.PersianDayOfWeek(SelectedDate);
            PrMonth = myPersianCalendar.GetMonth(SelectedDate);
            PrYear = myPersianCalendar.GetYear(SelectedDate);
            lblSelectedDateLong.Text = GlobalFunctions.PersianDateLong(SelectedDate);
            lblSelectedDate.Text = PersianDate;
            InitDayList();
            ScrollToDates();
        }

        public async Task<DateTime> Show()
        {
            // Each call creates a new source; the returned task completes when the confirm button
            // sets it.
            _tcs = new TaskCompletionSource<DateTime>();
            await PopupNavigation.Instance.PushAsync(this, true);
            return await _tcs.Task;
        }

        private async void Button_Clicked_2(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync(true); // pop page
        }
    }
}

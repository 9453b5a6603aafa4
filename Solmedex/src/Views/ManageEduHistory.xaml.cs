/*
 * A popup page for creating or editing one education-history record. When it appears with internet
 * access and a nonzero ID, it loads that record through ApiCustomer into the entry fields. The
 * date entries are filled from a MyDatePicker popup as Persian date text. The save button builds a
 * Pub_EducationHistory from the entries and sends it. Show pushes the popup and returns a task
 * held in _tcs, which completes with true after a successful save or false on cancel.
 */
using Rg.Plugins.Popup.Services;

using Solmedex.Helpers;
using Solmedex.Model.Tables;
using Solmedex.Services;

using System;

using System.Threading.Tasks;

using Xamarin.Essentials;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Solmedex.Views
{
    public partial class ManageEduHistory : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// Hold the DateTime last picked or cleared for each date; saving sends the entry text, not
        /// these values.
        /// </summary>
        DateTime? BeginDate;
        DateTime? EndDate;
        /// <summary>
        /// Zero marks a new record: OnAppearing skips loading and the save sends ID 0.
        /// </summary>
        public long EducationHistory_ID { get; private set; }
        /// <summary>
        /// Set only by Show; when the page is pushed another way it stays null and the ?. calls
        /// below do nothing.
        /// </summary>
        TaskCompletionSource<bool> _tcs;
        public ManageEduHistory()
        {
            InitializeComponent();
        }
        public ManageEduHistory(long ID)
        {
            InitializeComponent();
            this.EducationHistory_ID = ID;
        }
        /// <summary>
        /// Loading needs both internet access and a nonzero ID; offline, a short message is shown
        /// and the fields stay as they are.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                if (EducationHistory_ID != 0)
                {
                    await getEducationHistory();
                }
            }
            else
            {
                var message = "اینترنت شما قطع است";
                DependencyService.Get<IMessage>().ShortTime(message);
            }


        }
        /// <summary>
        /// The loading page is shown before the call and hidden on both the success and exception
        /// paths. A null result leaves the fields unchanged.
        /// </summary>
        private async Task getEducationHistory()
        {
            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                if (EducationHistory_ID != 0)
                {
                    ApiCustomer service = new ApiCustomer();

                    var result = await service.SelectEducationHistoryAsync(EducationHistory_ID.ToString(), Settings.AccessToken);

                    if (result != null)
                    {
                        entCourse.Text = result.EducationHistory_Course;
                        entUniversity.Text = result.EducationHistory_University;
                        entTeacher.Text = result.EducationHistory_Teacher;
                        entScore.Text = result.EducationHistory_Score;
                        entBeginDate.Text = result.EducationHistory_BeginDate;
                        entEndDate.Text = result.EducationHistory_EndDate;
                        entDiploma.Text = result.EducationHistory_Diploma;
                        entDuration.Text = result.EducationHistory_Duration;
                    }
                }

                DependencyService.Get<ILodingPageService>().HideLoadingPage();


            }
            catch (Exception e)
            {
                DependencyService.Get<ILodingPageService>().HideLoadingPage();

                // An authorization failure is detected only by "401" appearing in the exception
                // message, and the Login page is pushed instead of showing the error.
                if (e.Message.Contains("401"))
                {

                    await this.Navigation.PushAsync(new Login());
                }
                else
                {
                    DependencyService.Get<IMessage>().LongTime("متاسفانه خطایی رخ داده است" + e.Message);
                }
            }




        }
        private void btnClearBeginDate_Clicked(object sender, EventArgs e)
        {
            this.BeginDate = null;
            this.entBeginDate.Text = "";
        }

        private void btnClearEndDate_Clicked(object sender, EventArgs e)
        {
            this.EndDate = null;
            this.entEndDate.Text = "";
        }

        /// <summary>
        /// The tapped stack decides which entry and which date field are set; any other sender
        /// returns without opening a picker.
        /// </summary>
        private async void TapDatePicker_Tapped(object sender, EventArgs e)
        {
            Entry _entryDate = null;
            if (sender == stackBDate)
            {
                _entryDate = entBeginDate;
            }
            if (sender == stackEDate)
            {
                _entryDate = entEndDate;
            }
            if (_entryDate == null)
            {
                return;
            }
            // Existing text is converted back to a date to preset the picker; empty or null text
            // passes null to the picker instead.
            if (_entryDate.Text != "" && _entryDate.Text != null)
            {
                MyDatePicker popupPage = new MyDatePicker(GlobalFunctions.ConvertPersianDate(_entryDate.Text));


                DateTime result = await popupPage.Show();
                // Reaching the else branch means the sender was stackEDate, because any other
                // sender already returned above.
                if (sender == stackBDate)
                {
                    this.BeginDate = result;
                }
                else
                {
                    this.EndDate = result;
                }

                _entryDate.Text = GlobalFunctions.PersianDate(result);
            }
            else
            {
                MyDatePicker popupPage = new MyDatePicker(null);


                DateTime result = await popupPage.Show();
                if (sender == stackBDate)
                {
                    this.BeginDate = result;
                }
                else
                {
                    this.EndDate = result;
                }

                _entryDate.Text = GlobalFunctions.PersianDate(result);
            }
        }

        private async void Button_Clicked(object sender, EventArgs e)
        {
            // The course is the only required field; every other entry is sent as it is, even when
            // empty.
            if (string.IsNullOrEmpty(entCourse.Text))
            {
                await this.DisplayAlert("خطا", "عنوان دوره را وارد نمایید", "تایید");
                return;

            }
            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                ApiCustomer service = new ApiCustomer();
                Pub_EducationHistory history = new Pub_EducationHistory();
                // long.Parse throws on a null or non-numeric Customer_ID; the catch below hides
                // the loading page and reports it like any other error.
                history.EducationHistory_Customer_Ref = long.Parse(Settings.Customer_ID);
                history.EducationHistory_ID = this.EducationHistory_ID;
                history.EducationHistory_Course = entCourse.Text;
                history.EducationHistory_University = entUniversity.Text;
                history.EducationHistory_Teacher = entTeacher.Text;
                history.EducationHistory_BeginDate = entBeginDate.Text;
                history.EducationHistory_EndDate = entEndDate.Text;
                history.EducationHistory_Score = entScore.Text;
                history.EducationHistory_Diploma = entDiploma.Text;
                history.EducationHistory_Duration = entDuration.Text;

                var result = await service.SaveEducationHistoryAsync(history, Settings.AccessToken);
                DependencyService.Get<ILodingPageService>().HideLoadingPage();


                // Only "1" or "2" counts as success; any other returned string is shown to the
                // user as the message text and the popup stays open.
                if (result == "1" || result == "2")
                {
                    await this.DisplayAlert("پیام", "سابقه با موفقیت ذخیره شد", "تایید");
                    // Completing the task with true before popping lets the caller awaiting Show
                    // resume with the saved outcome.
                    _tcs?.SetResult(true);
                    await PopupNavigation.Instance.PopAsync();
                }
                else
                {
                    await this.DisplayAlert("پیام", result, "تایید");
                }



            }
            catch (Exception ex)
            {
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                if (ex.Message.Contains("401"))
                {

                    await this.Navigation.PushAsync(new Login());
                }
                else
                {
                    DependencyService.Get<IMessage>().LongTime("متاسفانه خطایی رخ داده است" + ex.Message);
                }
            }
        }

        private async void Button_Clicked_1(object sender, EventArgs e)
        {
            // TrySetResult does not throw if the task was already completed, so cancelling always
            // reaches the pop.
            _tcs?.TrySetResult(false);
            await PopupNavigation.Instance.PopAsync();
        }
        /// <summary>
        /// Each call creates a fresh task source, pushes this page, and waits until a save or
        /// cancel completes it. For example, a successful save returns true, and a cancel returns
        /// false.
        /// </summary>
        public async Task<bool> Show()
        {
            _tcs = new TaskCompletionSource<bool>();
            await PopupNavigation.Instance.PushAsync(this);
            return await _tcs.Task;
        }
    }
}

/*
 * Popup form for adding or editing a date range with a begin and an end date for the signed-in
 * teacher. Show binds an existing range if one is given, pushes the popup and awaits a
 * TaskCompletionSource; OnAppearing copies a bound range into BeginDate, EndDate and the two
 * entries. Tapping a date area opens MyDatePicker and writes the chosen date to both the nullable
 * field and the entry text in Persian form, while the clear buttons reset both. Save inserts or
 * updates through ApiTeacher and completes Show with a one-entry dictionary whose key true holds
 * the range ID; cancel completes it with null.
 */
using Rg.Plugins.Popup.Services;
using Solmedex.Helpers;
using Solmedex.Model.Tables;
using Solmedex.Services;
using Solmedex.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Solmedex.Teacher
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewTimePage : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// These DateTime values are what save sends and what validation checks; the entries only
        /// display them in Persian form.
        /// </summary>
        DateTime? BeginDate = null;
        DateTime? EndDate = null;
        /// <summary>
        /// Result for Show: a dictionary with the single key true mapped to the saved range ID, or
        /// null when cancelled.
        /// </summary>
        TaskCompletionSource<Dictionary<bool, long>> _tcs = null;
        /// <summary>
        /// Range being edited, taken from BindingContext; null means the save button inserts.
        /// </summary>
        Edu_TeacherTime teacherTime;
        public NewTimePage()
        {
            InitializeComponent();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (BindingContext != null)
            {
                teacherTime = BindingContext as Edu_TeacherTime;
                // Both the DateTime fields and the Persian text come from the bound object, so the
                // two start out in step.
                BeginDate = teacherTime.TeacherTime_BeginDate;
                EndDate = teacherTime.TeacherTime_EndDate;
                entBeginDate.Text = teacherTime.TeacherTime_FaBeginDate;
                entEndDate.Text = teacherTime.TeacherTime_FaEndDate;
            }

        }

        /// <summary>
        /// Clearing both the field and the text keeps them consistent, and save then refuses to
        /// continue until a new date is picked.
        /// </summary>
        private void btnClearBeginDate_Clicked(object sender, EventArgs e)
        {
            BeginDate = null;
            entBeginDate.Text = "";
        }

        private void btnClearEndDate_Clicked(object sender, EventArgs e)
        {
            EndDate = null;
            entEndDate.Text = "";
        }

        private async void TapDatePicker_Tapped(object sender, EventArgs e)
        {
            // Works out which entry the tapped area edits; a tap from any other sender leaves
            // entryDate null and returns.
            Entry entryDate = null;
            if (sender == stackBDate)
            {
                entryDate = entBeginDate;

            }
            if (sender == stackEDate)
            {
                entryDate = entEndDate;

            }

            if (entryDate == null) return;

            // When the entry has text the picker opens on that date, converted back from the
            // Persian string; otherwise it opens with null.
            if (entryDate.Text != "" && entryDate.Text != null)
            {

                var Popup = new MyDatePicker(GlobalFunctions.ConvertPersianDate(entryDate.Text));

                var result = await Popup.Show();

                // Only stackBDate or stackEDate reach this point, so the else branch always means
                // the end date.
                if (sender == stackBDate)
                {
                    BeginDate = result;


                }
                else
                {
                    EndDate = result;

                }



                // The entry is rewritten from the returned value so its text matches the field
                // just set.
                entryDate.Text = GlobalFunctions.PersianDate(result);

            }
            else
            {
                var Popup = new MyDatePicker(null);
                var result = await Popup.Show();

                if (sender == stackBDate)
                {
                    BeginDate = result;
                }
                else
                {
                    EndDate = result;
                }


                entryDate.Text = GlobalFunctions.PersianDate(result);

            }
        }

        private async void Button_Clicked(object sender, EventArgs e)
        {
            // Only the presence of both dates is checked here.
            if (BeginDate == null || EndDate == null)
            {
                await DisplayAlert("خطا", "لطفا تاریخ ها را وارد نمایید", "تایید");
                return;
            }

            try
            {


                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();

                ApiTeacher timeRequest = new ApiTeacher();

                Dictionary<bool, long> dic;

                if (teacherTime == null)
                {
                    // This local shadows the teacherTime field, which stays null, so a second save
                    // after a failed insert inserts again; parsing Settings.Customer_ID as the
                    // owner throws into the catch if it is not numeric.
                    Edu_TeacherTime teacherTime = new Edu_TeacherTime()
                    {
                        TeacherTime_ID = 0,
                        TeacherTime_BeginDate = (DateTime)BeginDate,
                        TeacherTime_EndDate = (DateTime)EndDate,
                        TeacherTime_Teacher_Ref = long.Parse(Settings.Customer_ID),

                    };

                    // Insert returns the raw HTTP response, and success is judged by its status
                    // code.
                    var result = await timeRequest.InsertTeacherTimeAsync(teacherTime, Settings.AccessToken);

                    DependencyService.Get<ILodingPageService>().HideLoadingPage();

                    if (result.IsSuccessStatusCode)
                    {
                        // The new range ID arrives as the response body; backslashes and
                        // surrounding quotes are stripped before parsing, so a body of "42" in
                        // quotes yields 42, and a non-numeric body throws into the catch.
                        long ID = long.Parse(result.Content.ReadAsStringAsync().Result.Replace("\\", "").Trim('"'));


                        // The caller reads the saved ID under the key true.
                        dic = new Dictionary<bool, long>();
                        dic.Add(true, ID);

                        await DisplayAlert("پیام", "بازه تاریخی با موفقیت ثبت شد", "تایید");


                        _tcs?.SetResult(dic);
                        await PopupNavigation.Instance.PopAsync(true);
                    }
                    else
                    {
                        string Message = result.Content.ReadAsStringAsync().Result.Replace("\\", "").Trim('"');

                        await DisplayAlert("خطا", Message, "تایید");

                    }
                }
                else
                {
                    // The bound object is changed in place before the request, so the caller's
                    // instance keeps the new dates whether or not the update succeeds.
                    teacherTime.TeacherTime_BeginDate = (DateTime)BeginDate;
                    teacherTime.TeacherTime_EndDate = (DateTime)EndDate;

                    string result = await timeRequest.UpdateTeacherTimeAsync(teacherTime, Settings.AccessToken);

                    DependencyService.Get<ILodingPageService>().HideLoadingPage();

                    // The update reports success with the string "1"; the existing TeacherTime_ID
                    // is then handed back to the caller.
                    if (result == "1")
                    {
                        dic = new Dictionary<bool, long>();
                        dic.Add(true, teacherTime.TeacherTime_ID);

                        await DisplayAlert("پیام", "بازه تاریخی با موفقیت ثبت شد", "تایید");

                        _tcs?.SetResult(dic);

                        await PopupNavigation.Instance.PopAsync(true);
                    }
                    else
                    {
                        await DisplayAlert("خطا", "متاسفانه بازه تاریخی ثبت نشد", "تایید");
                    }

                }

            }
            catch (Exception ex)
            {
                DependencyService.Get<ILodingPageService>().HideLoadingPage();

                // "401" in the exception text is treated as an authorization failure and opens the
                // login page; any other error shows a message with the exception text appended.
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



        private async void Button_Clicked_1(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync(true);
            // Cancel yields null instead of a dictionary, so callers must check for null before
            // reading the key true.
            _tcs?.TrySetResult(null);
        }

        /// <summary>
        /// A null teacherTime leaves BindingContext unset, so OnAppearing loads nothing and save
        /// inserts a new range.
        /// </summary>
        public async Task<Dictionary<bool, long>> Show(Edu_TeacherTime teacherTime)
        {


            if (teacherTime != null)
            {
                BindingContext = teacherTime;

            }

            _tcs = new TaskCompletionSource<Dictionary<bool, long>>();

            await PopupNavigation.Instance.PushAsync(this, true);
            return await _tcs.Task;
        }
    }
}

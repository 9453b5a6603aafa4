/*
 * Popup form for adding or editing one time slot (day, begin time, end time) under a parent time
 * record. A caller awaits Show, which stores the parent ID, binds an existing slot if one is
 * given, pushes the popup and waits on a TaskCompletionSource. OnAppearing then copies a bound
 * slot into the picker and the two entries. The save button inserts a new slot or updates the
 * bound one through ApiTeacher, and on success completes the task with true and closes the popup;
 * cancel closes it and completes with false. If the page is pushed without Show, nothing completes
 * an awaited task and TimeID stays zero.
 */
using Rg.Plugins.Popup.Services;
using Solmedex.CustomRenders;
using Solmedex.Model;
using Solmedex.Model.Tables;
using Solmedex.Services;
using Solmedex.Views;
using Solmedex.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Solmedex.Teacher
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewTimeDetailPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// Created by Show and completed by the save or cancel handler; while it is null the ?.
        /// calls do nothing.
        /// </summary>
        TaskCompletionSource<bool> _tcs = null;
        /// <summary>
        /// The slot being edited; null means the save button inserts a new slot instead of
        /// updating.
        /// </summary>
        Edu_TeacherTimeDtl Detail;
        List<StaticPickerModel> DayList;
        /// <summary>
        /// Parent time record ID passed to Show and written into each newly inserted slot as its
        /// TeacherTime reference.
        /// </summary>
        long TimeID;
        public NewTimeDetailPage()
        {
            InitializeComponent();

            // Day choices with IDs 1 through 7, starting from Saturday; the selected item's ID is
            // what gets saved as TeacherTimeDtl_Day.
            DayList = new List<StaticPickerModel>();

            DayList.Add(new StaticPickerModel { ID = 1, Name = "شنبه" });
            DayList.Add(new StaticPickerModel { ID = 2, Name = "یکشنبه" });
            DayList.Add(new StaticPickerModel { ID = 3, Name = "دوشنبه" });
            DayList.Add(new StaticPickerModel { ID = 4, Name = "سه شنبه" });
            DayList.Add(new StaticPickerModel { ID = 5, Name = "چهارشنبه" });
            DayList.Add(new StaticPickerModel { ID = 6, Name = "پنجشنبه" });
            DayList.Add(new StaticPickerModel { ID = 7, Name = "جمعه" });

            pickerDay.ItemsSource = DayList;

        }
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // BindingContext is set only by Show when an existing slot is passed, so for a new
            // slot the fields stay empty and Detail stays null.
            if (BindingContext != null)
            {
                Detail = BindingContext as Edu_TeacherTimeDtl;

                // Matches the stored day number against the picker IDs; a value outside 1 to 7
                // gives -1 and leaves the picker unselected, which the save handler then rejects.
                int index = DayList.FindIndex(x => x.ID == Detail.TeacherTimeDtl_Day);
                if (index > -1)
                {
                    pickerDay.SelectedItem = DayList[index];

                }

                entBeginTime.Text = Detail.TeacherTimeDtl_BeginTime;
                entEndTime.Text = Detail.TeacherTimeDtl_EndTime;
            }

        }

        private async void Button_Clicked(object sender, EventArgs e)
        {
            // Validation runs before the loading page is shown, so these early returns leave
            // nothing to hide.
            if (pickerDay.SelectedIndex < 0)
            {
                await DisplayAlert("خطا", "لطفا روز را انتخاب نمایید", "تایید");
                return;
            }
            if (string.IsNullOrEmpty(entBeginTime.Text) || string.IsNullOrEmpty(entEndTime.Text))
            {
                await DisplayAlert("خطا", "لطفا ساعت ها را وارد نمایید", "تایید");
                return;
            }
            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();

                ApiTeacher timeRequest = new ApiTeacher();

                if (Detail == null)
                {
                    // New slot built from the form with ID 0 and linked to its parent through
                    // TimeID.
                    Edu_TeacherTimeDtl teacherTimeDtl = new Edu_TeacherTimeDtl()
                    {
                        TeacherTimeDtl_ID = 0,
                        TeacherTimeDtl_BeginTime = entBeginTime.Text,
                        TeacherTimeDtl_EndTime = entEndTime.Text,
                        TeacherTimeDtl_Day = (pickerDay.SelectedItem as StaticPickerModel).ID,
                        TeacherTimeDtl_TeacherTime_Ref = TimeID,

                    };

                    var result = await timeRequest.InsertTeacherTimeDtlAsync(teacherTimeDtl, Settings.AccessToken);

                    // The loading page is hidden on each branch once the request returns, and in
                    // the catch if the request throws.
                    DependencyService.Get<ILodingPageService>().HideLoadingPage();

                    if (result.IsSuccessStatusCode)
                    {
                        await DisplayAlert("پیام", "بازه زمانی با موفقیت ثبت شد", "تایید");



                        _tcs?.SetResult(true);
                        await PopupNavigation.Instance.PopAsync(true);
                    }
                    else
                    {
                        // On failure the response body becomes the alert text with backslashes
                        // removed and surrounding quotes trimmed; a body of "Overlap" in quotes is
                        // shown as Overlap.
                        string Message = result.Content.ReadAsStringAsync().Result.Replace("\\", "").Trim('"');

                        await DisplayAlert("خطا", Message, "تایید");

                    }
                }
                else
                {
                    // The bound object is changed in place before the request, so the caller's
                    // instance holds the new values whether or not the update succeeds.
                    Detail.TeacherTimeDtl_BeginTime = entBeginTime.Text;
                    Detail.TeacherTimeDtl_EndTime = entEndTime.Text;
                    Detail.TeacherTimeDtl_Day = (pickerDay.SelectedItem as StaticPickerModel).ID;

                    string result = await timeRequest.UpdateTeacherTimeDtlAsync(Detail, Settings.AccessToken);

                    DependencyService.Get<ILodingPageService>().HideLoadingPage();

                    // The update call reports success with the string "1"; any other value is
                    // treated as failure and the popup stays open.
                    if (result == "1")
                    {

                        await DisplayAlert("پیام", "بازه زمانی با موفقیت ثبت شد", "تایید");

                        _tcs?.SetResult(true);

                        await PopupNavigation.Instance.PopAsync(true);
                    }
                    else
                    {
                        await DisplayAlert("خطا", "متاسفانه بازه زمانی ثبت نشد", "تایید");
                    }

                }


            }
            catch (Exception ex)
            {
                DependencyService.Get<ILodingPageService>().HideLoadingPage();

                // An authorization failure is recognised only by "401" appearing in the exception
                // message, and it opens the login page.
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
            // Cancel closes the popup and completes Show with false; TrySetResult leaves an
            // already completed task unchanged.
            await PopupNavigation.Instance.PopAsync(true);
            _tcs?.TrySetResult(false);
        }

        /// <summary>
        /// Returns true after a successful insert or update and false on cancel; a null detail
        /// opens an empty form for a new slot under timeId.
        /// </summary>
        public async Task<bool> Show(Edu_TeacherTimeDtl detail, long timeId)
        {
            TimeID = timeId;

            if (detail != null)
            {
                BindingContext = detail;

            }

            _tcs = new TaskCompletionSource<bool>();

            await PopupNavigation.Instance.PushAsync(this, true);
            return await _tcs.Task;
        }



    }
}

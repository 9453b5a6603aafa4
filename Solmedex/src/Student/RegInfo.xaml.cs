/*
 * Loads one registration by ID and fills the page's labels with its course, class, dates, teacher,
 * score, status and cancellation details, showing tblInfo only when a record arrives. The fetch
 * runs once, on the first appearance and only when online. GetRegistration stores the result in
 * regModel, and OnAppearing then copies it into the labels. The shown class ID and the approval
 * flag are kept for the sessions button. The download button fetches a PDF for the registration
 * and shows the progress in its own caption.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Solmedex.Model.Views;
using Solmedex.Services;
using Solmedex.Helpers;
using Xamarin.Essentials;
using XF.Material.Forms.UI;
using Plugin.DownloadManager.Abstractions;

namespace Solmedex.Student
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegInfo : ContentPage
    {
        bool _firstAppearance = true;
        string RegID = "0";
        /// <summary>
        /// Set by GetRegistration; it stays null when the fetch fails, which leaves the labels
        /// unfilled and tblInfo hidden.
        /// </summary>
        RegistrationStudent regModel;
        /// <summary>
        /// Copy of Registration_Ok, passed to ClassSessionPage by btnSession_Clicked.
        /// </summary>
        bool RegOk;

        public RegInfo(string regID)
        {
            InitializeComponent();
            RegID = regID;
        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (_firstAppearance)
            {
                _firstAppearance = false;
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    // GetRegistration handles a failed fetch itself, so execution reaches the null
                    // check below with regModel still unset.
                    await GetRegistration(RegID);

                    if (regModel != null)
                    {
                        lblCourseName.Text = regModel.Course_Name;
                        lblClassTitle.Text = regModel.Class_Title;
                        lblRegDate.Text = GlobalFunctions.PersianDate(regModel.Registration_RegDate);
                        lblTermName.Text = regModel.Term_Name;
                        lblClassID.Text = regModel.Registration_Class_Ref.ToString();
                        lblDepartment_Name.Text = regModel.Department_Name;
                        lblClass_Property.Text = regModel.Class_Property;
                        lblClassType_Name.Text = regModel.ClassType_Name;
                        // Each optional class date becomes an empty string when it has no value,
                        // instead of being passed to PersianDate.
                        lblClass_BeginDate.Text = regModel.Class_BeginDate.HasValue ? GlobalFunctions.PersianDate(regModel.Class_BeginDate.Value) : "";
                        lblClass_MidTermDate.Text = regModel.Class_MidTermDate.HasValue ? GlobalFunctions.PersianDate(regModel.Class_MidTermDate.Value) : "";
                        lblClass_ExamDate.Text = regModel.Class_ExamDate.HasValue ? GlobalFunctions.PersianDate(regModel.Class_ExamDate.Value) : "";
                        lblClass_EndDate.Text = regModel.Class_EndDate.HasValue ? GlobalFunctions.PersianDate(regModel.Class_EndDate.Value) : "";
                        lblTeacher_Name.Text = regModel.Teacher_FName + " " + regModel.Teacher_LName;
                        lblClass_SessionCount.Text = regModel.Class_SessionCount.ToString();
                        // "0.##" keeps at most two decimals and drops trailing zeros: 17.5 shows
                        // as 17.5, 18 as 18, and 17.256 as 17.26.
                        lblRegistration_Score.Text = regModel.Registration_Score.ToString("0.##");
                        lblRegistration_Condition.Text = GlobalFunctions.GetPassStatusText(regModel.Registration_Condition);
                        // A rank of zero or below leaves the label blank.
                        lblRankInClass.Text = regModel.RankInClass > 0 ? regModel.RankInClass.ToString() : "";

                        lblRegistration_Ok.Text = regModel.Registration_Ok ? "تایید شده" : "تایید نشده";
                        RegOk = regModel.Registration_Ok;
                        lblRegistration_Suspended.Text = regModel.Registration_Suspended ? "تعلیق شده اید" : "خیر";
                        lblRegistration_IsCompany.Text = regModel.Registration_IsCompany ? "سازمانی" : "آزاد";
                        // "N0" rounds to a whole number with the current culture's group
                        // separators, so 1500000 shows as 1,500,000 under an English culture.
                        lblRegistration_OrgSalary.Text = regModel.Registration_OrgSalary.ToString("N0");
                        lblRegistration_Unit.Text = regModel.Registration_Unit.ToString();
                        lblRegistration_Canceled.Text = regModel.Registration_Canceled ? "انصراف دادید" : "خیر";
                        lblRegistration_CancelDate.Text = regModel.Registration_CancelDate.HasValue ? GlobalFunctions.PersianDate(regModel.Registration_CancelDate.Value) : "";
                        lblRegistration_CancelDesc.Text = regModel.Registration_CancelDesc;
                        tblInfo.IsVisible = true;
                    }
                }
                else
                {
                    string ErrMsg = "اینترنت شما قطع است";
                    DependencyService.Get<IMessage>().ShortTime(ErrMsg);
                }
            }
        }
        private async System.Threading.Tasks.Task GetRegistration(string regID)
        {
            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();

                ApiStudent Service = new ApiStudent();
                regModel = await Service.GetRegistrationAsync(regID, Settings.AccessToken);
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
            }
            catch (Exception ex)
            {
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                if (ex.Message.Contains("401"))
                    await Navigation.PushAsync(new Login());
                else
                    DependencyService.Get<IMessage>().LongTime("متاسفانه خطایی رخ داده است");
            }
        }
        private async void btnSession_Clicked(object sender, EventArgs e)
        {
            // Takes the class ID from lblClassID, which OnAppearing fills only after a record has
            // loaded.
            await this.Navigation.PushAsync(new ClassSessionPage(lblClassID.Text, RegOk));
        }
        private void MaterialButton_ClickedAsync(object sender, EventArgs e)
        {
            // Checks connectivity before starting and shows the same short message as OnAppearing
            // when offline.
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                string ErrMsg = "اینترنت شما قطع است";
                DependencyService.Get<IMessage>().ShortTime(ErrMsg);
                return;
            }
            try
            {
                // The caption is captured before the download starts, so each progress update
                // replaces the percentage suffix instead of adding another one; completion or
                // failure restores the caption.
                var text = btnDownload.Text;
                // The PDF address is the configured web URL, followed by a fixed path and the
                // registration ID.
                var Url = Settings.Web_URL + "/SStimul/RegistrationPDF/" + RegID;
                var downloader = new Downloader(Url);
                // Status and byte-count changes arrive through PropertyChanged on the download
                // file. Each button update is posted with BeginInvokeOnMainThread, because
                // controls must be changed on the main thread.
                downloader.File.PropertyChanged += (sender1, e1) =>
                {
                    if (e1.PropertyName == nameof(IDownloadFile.Status))
                    {
                        switch (((IDownloadFile)sender1).Status)
                        {
                            // States still in progress leave the button caption unchanged.
                            case DownloadFileStatus.INITIALIZED:
                            case DownloadFileStatus.PAUSED:
                            case DownloadFileStatus.PENDING:
                            case DownloadFileStatus.RUNNING:
                                break;
                            case DownloadFileStatus.COMPLETED:
                                Device.BeginInvokeOnMainThread(new Action(() =>
                                {
                                    btnDownload.Text = text;
                                }));
                                // Broadcasts DownloadFinished, with this page as sender, to any
                                // MessagingCenter subscriber.
                                MessagingCenter.Send(this, "DownloadFinished");
                                break;
                            case DownloadFileStatus.CANCELED:
                            case DownloadFileStatus.FAILED:
                                Device.BeginInvokeOnMainThread(new Action(() =>
                                {
                                    btnDownload.Text = text;
                                }));
                                break;
                        }
                    }
                    if (e1.PropertyName == nameof(IDownloadFile.TotalBytesWritten) ||
                        e1.PropertyName == nameof(IDownloadFile.TotalBytesExpected))

                    {
                        var file = (IDownloadFile)sender1;
                        // Progress is shown only while the expected size is greater than zero,
                        // which keeps the division below from using a zero divisor.
                        if (file.TotalBytesExpected > 0)
                        {
                            var percentage = Math.Round((double)(file.TotalBytesWritten / file.TotalBytesExpected * 100f));
                            Device.BeginInvokeOnMainThread(new Action(() =>
                            {
                                btnDownload.Text = text + " (" + percentage + "%)";
                            }));
                        }
                    }
                };
                downloader.StartDownloading(true);
            }
            catch (Exception ex)
            {
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                DependencyService.Get<IMessage>().LongTime("متاسفانه خطایی رخ داده است" + ex.Message);
            }
        }
    }
}

/*
 * Shows the details of one waiting-list entry, identified by the id passed to the constructor. On
 * the first appearance, and only when online, GetWaitinglist fetches the entry into regModel.
 * OnAppearing then copies its fields into labels, turning flags into fixed text and formatting the
 * amount and date. If the fetch fails, regModel stays null and the labels keep their XAML
 * defaults.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Solmedex.Helpers;
using Solmedex.Model.Views;
using Solmedex.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace Solmedex.Student
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WaitInfoPage : ContentPage
    {
        #region Private

        /// <summary>
        /// Id of the entry to show. It is null when the parameterless constructor is used.
        /// </summary>
        private string waitID;
        /// <summary>
        /// Filled by GetWaitinglist. It stays null when the request throws.
        /// </summary>
        private WaitingList regModel;

        private bool _firstAppearance = true;

        #endregion

        #region Constructor

        public WaitInfoPage()
        {
            InitializeComponent();
        }

        public WaitInfoPage(string waitID)
        {
            InitializeComponent();

            this.waitID = waitID;
        }

        #endregion

        #region Event

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            if (_firstAppearance)
            {
                _firstAppearance = false;

                // Check the current connectivity...
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    // GetWaitinglist catches its own exceptions, so execution continues here even
                    // after a failed request, with regModel still null.
                    await GetWaitinglist(waitID);

                    if (regModel != null)
                    {
                        lblCourseName.Text = regModel.Course_Name;
                        lblCourseLName.Text = regModel.Course_LName;
                        // The registration date is converted to text by the shared PersianDate
                        // helper rather than formatted directly.
                        lblRegDate.Text = GlobalFunctions.PersianDate(regModel.WaitingList_RegDate);
                        lblTermName.Text = regModel.Term_Name;
                        lblDepartment_Name.Text = regModel.Department_Name;
                        lblClassType_Name.Text = regModel.ClassType_Name;
                        lblSessionCount.Text = regModel.WaitingList_SessionCount.ToString();
                        // The three boolean flags below are each shown as one of two fixed strings
                        // instead of true or false.
                        lblOk.Text = regModel.WaitingList_Ok ? "تایید شده" : "تایید نشده";
                        lblCanceled.Text = regModel.WaitingList_Canceled ? "بله" : "خیر";
                        lblRegistered.Text = regModel.WaitingList_Registered ? "ثبت نام شده" : "منتظر";
                        // "N0" gives group separators and no decimals in the current culture. For
                        // example, 1500000 becomes "1,500,000" under en-US.
                        lblSalary.Text = regModel.WaitingList_Salary.ToString("N0");
                        lblDescription.Text = regModel.WaitingList_Description;
                    }

                    // The info table is revealed whenever the device was online, even if the fetch
                    // failed. Offline, it stays hidden.
                    tblInfo.IsVisible = true;
                }
                else
                {
                    string txt = "اینترنت شما قطع است";
                    DependencyService.Get<IMessage>().ShortTime(txt);
                }
            }
        }

        #endregion

        #region Method

        /// <summary>
        /// Loads the entry into regModel with the stored access token, showing the loading overlay
        /// meanwhile. A "401" in the error message opens the login page; any other error shows a
        /// toast.
        /// </summary>
        private async Task GetWaitinglist(string wID)
        {
            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();

                ApiStudent api = new ApiStudent();

                regModel = await api.SelectWaitingListAsync(wID, Settings.AccessToken);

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
                    DependencyService.Get<IMessage>().ShortTime("متاسفانه خطایی رخ داده است");
                }
            }
        }

        #endregion

    }
}

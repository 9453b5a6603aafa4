/*
 * Login page. It checks that both fields are filled, converts Persian or Arabic digits to English,
 * compares the app version with the server, then logs in and stores the token, user and role data
 * in Settings. The role list picks the next screen. Admin goes to the admin page. Users with both
 * Teacher and Student roles, or with several companies or branches, go to SelectBranch.
 * Single-branch Teacher or Student users first have company, branch, currency and RoleKind stored,
 * then get their home page. The loading overlay is hidden before each return or error message that
 * follows a network call.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Solmedex.Services;
using Solmedex.Model;
using Xamarin.Forms.Xaml;
using Plugin.FirebasePushNotification;
using Solmedex.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using Solmedex.Teacher;
using Solmedex.Student;
using Solmedex.Staff;
using Solmedex.Admin;
using Solmedex.Model.Tables;
using Xamarin.Essentials;
using XF.Material.Forms.UI.Dialogs;

namespace Solmedex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Login : ContentPage
    {
        /// <summary>
        /// Holds the customer ID from the last successful login. RefreshTokenAsync uses it as the
        /// device's customer reference.
        /// </summary>
        public long Customer_ID { get; set; }

        public Login()
        {
            InitializeComponent();
            // Shows the same ApiBase.AppVersion that Button_Clicked compares with the server
            // version.
            lblVersion.Text = "Solmedex " + ApiBase.AppVersion;

            BindingContext = this;
            // iOS gets 20 units of top padding and other platforms get none.
            if (Device.RuntimePlatform == Device.iOS)
            {
                Padding = new Thickness(0, 20, 0, 0);
            }
            else
            {
                Padding = new Thickness(0, 0, 0, 0);
            }


            // Tapping the forget-password label pushes SendPassPage onto this page's navigation
            // stack. This relies on Login being hosted inside a NavigationPage.
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += async (s, e) =>
            {
                await Navigation.PushAsync(new SendPassPage());
                return;
            };
            lblForgetPass.GestureRecognizers.Add(tapGestureRecognizer);
        }
        /// <summary>
        /// Both fields must be non-empty. Each check shows a short toast and returns before any
        /// network call.
        /// </summary>
        private async void Button_Clicked(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(EntryNCode.Text))
            {
                DependencyService.Get<IMessage>().ShortTime("کد ملی یا نام کاربری را وارد نمایید");
                return;
            }
            else if (string.IsNullOrEmpty(EntryPassword.Text))
            {
                DependencyService.Get<IMessage>().ShortTime("رمز خود را وارد نمایید");
                return;
            }
            // Digits typed in Persian or Arabic script become English digits before sending. Only
            // the ID is trimmed later; the password is sent as converted.
            String nCode = GlobalFunctions.PersianArabicNumberToEnglish(EntryNCode.Text);
            String pass = GlobalFunctions.PersianArabicNumberToEnglish(EntryPassword.Text);
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                // These flags are reset before each attempt. ShowType becomes "1" only on the
                // Teacher-and-Student path below.
                Settings.CanSwitch = "0";
                Settings.ShowType = "0";
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();

                ApiUsers apiUsers = new ApiUsers();
                ApiBase apiBase = new ApiBase();
                // Any difference from the server version blocks login with an alert to download
                // the new version, not only an older version.
                String newVersion = await apiBase.GetVersionAsync();
                if (ApiBase.AppVersion != newVersion)
                {
                    DependencyService.Get<ILodingPageService>().HideLoadingPage();
                    await DisplayAlert("اخطار مهم", "لطفا نسخه جدید نرم افزار را دانلود نمایید", "تایید");
                    return;
                }

                string username = nCode.Trim();
                try
                {
                    string result = await apiUsers.LoginAsync(username, pass);
                    if (result != null && !string.IsNullOrEmpty(result))
                    {
                        JObject json = JsonConvert.DeserializeObject<dynamic>(result);
                        string accessToken = json.Value<string>("access_token");
                        // A missing or empty access_token is treated as wrong credentials and
                        // shows the wrong-ID-or-password toast.
                        if (accessToken != null && !string.IsNullOrEmpty(accessToken))
                        {
                            string user_id = json.Value<string>("User_ID");
                            long customer_id = json.Value<long>("Customer_ID");
                            // The roles value is itself a JSON-encoded string array inside the
                            // response, so it is deserialized a second time. For example,
                            // ["Teacher","Student"] gives a two-item list that is stored as
                            // Teacher,Student.
                            var rolesJson = json.Value<string>("roles");
                            var roles = JsonConvert.DeserializeObject<List<string>>(rolesJson);

                            Customer_ID = customer_id;
                            // Token, credentials and IDs are saved before any role check. They
                            // stay saved even when a later branch shows an alert and returns.
                            Settings.AccessToken = accessToken;
                            Settings.Username = username;
                            Settings.Password = pass;
                            Settings.Customer_ID = customer_id.ToString();
                            Settings.User_ID = user_id;
                            Settings.Roles = string.Join(",", roles.ToArray());

                            // For Teacher or Student users, this company count decides whether the
                            // user has to pick a company and branch on SelectBranch.
                            int myCompaniesCount = await apiUsers.getUserCompanyCountAsync(user_id, accessToken);
                            long companyID = 0;
                            // Admin is checked first, so a user with Admin plus any other role
                            // always takes this path. The admin company is looked up by username,
                            // not user_id, and login stops if that company's Admin module is "0".
                            if (roles.Contains("Admin"))
                            {
                                ApiAdmin apiAdmin = new ApiAdmin();
                                companyID = await apiAdmin.GetAdminCompanyIDAsync(Settings.Username, Settings.AccessToken);
                                var modules = await apiUsers.SelectModulesAsync(companyID.ToString(), Helpers.Settings.AccessToken);
                                if (modules.Admin == "0")
                                {
                                    DependencyService.Get<ILodingPageService>().HideLoadingPage();
                                    await DisplayAlert("پیام", "ماٰژول مدیریت فعال نمی باشد", "تایید");
                                    return;
                                }
                                Settings.Company_ID = companyID.ToString();
                                var moneyUnit = await apiBase.GetCompanyMoneyUnitAsync(companyID.ToString());
                                Settings.MoneyUnit = moneyUnit;
                                // Money unit "0" selects the first currency label and any other
                                // value selects the second. The Teacher and Student paths repeat
                                // this mapping.
                                Settings.MoneyUnitText = moneyUnit == "0" ? "ریال" : "تومان";
                                // RoleKind codes set in this method are 4 for Admin, 2 for
                                // teacher, 3 for staff and 1 for Student.
                                Settings.RoleKind = "4";
                                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                                // Replacing MainPage drops the login navigation stack. The
                                // PushAsync calls to SelectBranch keep Login beneath the new page
                                // instead.
                                App.Current.MainPage = new AdminMDPage();
                                return;
                            }
                            // A user with both roles always picks on SelectBranch with ShowType
                            // "1", whatever the company count.
                            if (roles.Contains("Teacher") && roles.Contains("Student"))
                            {
                                Settings.ShowType = "1";
                                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                                await Navigation.PushAsync(new SelectBranch());
                                return;
                            }
                            else if (roles.Contains("Teacher"))
                            {
                                // With more than one company, selection is left to SelectBranch
                                // and no company or branch is stored here.
                                if (myCompaniesCount > 1)
                                {
                                    DependencyService.Get<ILodingPageService>().HideLoadingPage();
                                    await Navigation.PushAsync(new SelectBranch());
                                    return;
                                }
                                else
                                {
                                    // With a company count of 0 or 1, the company ID and the
                                    // user's branch count are fetched. More than one branch also
                                    // sends the user to SelectBranch.
                                    companyID = await apiUsers.getUserCompanyIDAsync(user_id, accessToken);
                                    int myBranchCount = await apiUsers.getUserBranchCountAsync(user_id, companyID, accessToken);
                                    if (myBranchCount > 1)
                                    {
                                        DependencyService.Get<ILodingPageService>().HideLoadingPage();
                                        await Navigation.PushAsync(new SelectBranch());
                                        return;
                                    }
                                    else
                                    {
                                        // Single branch: modules, branch ID and money unit are
                                        // fetched and stored before the home page is chosen below.
                                        var modules = await apiUsers.SelectModulesAsync(companyID.ToString(), Helpers.Settings.AccessToken);
                                        long branchID = await apiUsers.getUserBranchIDAsync(user_id, companyID, accessToken);
                                        Settings.Company_ID = companyID.ToString();
                                        Settings.Branch_ID = branchID.ToString();
                                        var moneyUnit = await apiBase.GetCompanyMoneyUnitAsync(companyID.ToString());
                                        Settings.MoneyUnit = moneyUnit;
                                        Settings.MoneyUnitText = moneyUnit == "0" ? "ریال" : "تومان";
                                        Settings.RoleKind = "2";
                                        ApiCustomer apiCustomer = new ApiCustomer();
                                        // A user with the Teacher role may still not be a teacher
                                        // of this branch. This answer decides which edit-profile
                                        // permission is read and whether the teacher or staff home
                                        // page follows.
                                        bool isTeacher = await apiCustomer.isCustomerTeacherAsync(branchID.ToString(), customer_id.ToString(), Settings.AccessToken);
                                        if (isTeacher)
                                        {
                                            Settings.CanEditProfile = await apiUsers.TeacherCanEditProfileAsync();
                                        }
                                        else
                                        {
                                            Settings.CanEditProfile = await apiUsers.PersonelCanEditProfileAsync();
                                        }
                                        DependencyService.Get<ILodingPageService>().HideLoadingPage();
                                        if (isTeacher)
                                        {
                                            // RoleKind stays "2" for teachers. If the Teacher
                                            // module is disabled, the method returns with
                                            // Company_ID, Branch_ID and RoleKind already saved.
                                            if (modules.Teacher == "0")
                                            {
                                                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                                                await DisplayAlert("پیام", "ماٰژول اساتید فعال نمی باشد", "تایید");
                                                return;
                                            }
                                            App.Current.MainPage = new TeacherMDPage();
                                        }
                                        else
                                        {
                                            if (modules.Personel == "0")
                                            {
                                                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                                                await DisplayAlert("پیام", "ماٰژول پرسنل فعال نمی باشد", "تایید");
                                                return;
                                            }
                                            // Non-teachers get RoleKind "3" only after the
                                            // Personel module check passes.
                                            Settings.RoleKind = "3";
                                            App.Current.MainPage = new StaffMDPage();
                                        }
                                        return;
                                    }

                                }

                            }
                            else if (roles.Contains("Student"))
                            {
                                // These are the same company and branch tests as the Teacher path.
                                // The edit-profile flag is read first, and the Student module is
                                // checked before the branch ID is read, so a disabled module
                                // leaves company and branch unstored.
                                if (myCompaniesCount > 1)
                                {
                                    DependencyService.Get<ILodingPageService>().HideLoadingPage();
                                    await Navigation.PushAsync(new SelectBranch());
                                    return;
                                }
                                else
                                {
                                    Settings.CanEditProfile = await apiUsers.StudentCanEditProfileAsync();
                                    companyID = await apiUsers.getUserCompanyIDAsync(user_id, accessToken);
                                    int myBranchCount = await apiUsers.getUserBranchCountAsync(user_id, companyID, accessToken);
                                    if (myBranchCount > 1)
                                    {
                                        DependencyService.Get<ILodingPageService>().HideLoadingPage();
                                        await Navigation.PushAsync(new SelectBranch());
                                        return;
                                    }
                                    else
                                    {
                                        var modules = await apiUsers.SelectModulesAsync(companyID.ToString(), Helpers.Settings.AccessToken);
                                        if (modules.Student == "0")
                                        {
                                            DependencyService.Get<ILodingPageService>().HideLoadingPage();
                                            await DisplayAlert("پیام", "ماٰژول دانشپذیران فعال نمی باشد", "تایید");
                                            return;
                                        }
                                        long branchID = await apiUsers.getUserBranchIDAsync(user_id, companyID, accessToken);
                                        Settings.Company_ID = companyID.ToString();
                                        Settings.Branch_ID = branchID.ToString();
                                        var moneyUnit = await apiBase.GetCompanyMoneyUnitAsync(companyID.ToString());
                                        Settings.MoneyUnit = moneyUnit;
                                        Settings.MoneyUnitText = moneyUnit == "0" ? "ریال" : "تومان";
                                        Settings.RoleKind = "1";
                                        DependencyService.Get<ILodingPageService>().HideLoadingPage();
                                        App.Current.MainPage = new StudentMDPage();
                                        return;
                                    }

                                }

                            }
                            else
                            {
                                // Users with none of the Admin, Teacher or Student roles get a
                                // no-access alert and stay on Login.
                                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                                await DisplayAlert("خطا", "شما دسترسی به نرم افزار ندارید لطفا با ما تماس بگیرید", "تایید");
                                return;
                            }
                        }
                        else
                        {
                            DependencyService.Get<ILodingPageService>().HideLoadingPage();
                            String msgLogin = "کد ملی یا رمز اشتباه است";
                            DependencyService.Get<IMessage>().ShortTime(msgLogin);

                        }
                    }
                    else
                    {
                        DependencyService.Get<ILodingPageService>().HideLoadingPage();
                        String msgLogin = "کد ملی یا رمز اشتباه است";
                        DependencyService.Get<IMessage>().ShortTime(msgLogin);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from the API calls or the JSON parsing ends up here. The
                    // overlay is hidden and the exception message is appended to a fixed error
                    // text.
                    DependencyService.Get<ILodingPageService>().HideLoadingPage();
                    string msg = "متاسفانه خطایی رخ داده است" + ex.Message;
                    DependencyService.Get<IMessage>().ShortTime(msg);
                }

            }
            else
            {
                // Offline: only a short toast is shown, and the loading overlay was never shown on
                // this path.
                String msg = "اینترنت شما قطع است";
                DependencyService.Get<IMessage>().ShortTime(msg);
            }
        }

        /// <summary>
        /// Performs the same navigation as the forget-password tap.
        /// </summary>
        private async void Handle_Clicked()
        {
            await Navigation.PushAsync(new SendPassPage());
        }




        private void Current_OnTokenRefresh(object source, FirebasePushNotificationTokenEventArgs e)
        {
        }
        /// <summary>
        /// Sends the device's current Firebase push token to the server for Customer_ID, with
        /// NotificationDevice_ID 0. Customer_ID is 0 on this instance until a login sets it.
        /// </summary>
        async Task RefreshTokenAsync()
        {

            ApiCustomer apiCustomer = new ApiCustomer();
            Pub_NotificationDevice PND = new Pub_NotificationDevice
            {
                NotificationDevice_ID = 0,
                NotificationDevice_Customer_Ref = Customer_ID,
                NotificationDevice_DeviceToken = CrossFirebasePushNotification.Current.Token,
            };
            var result = await apiCustomer.RefreshDeviceTokenAsync(PND, Helpers.Settings.AccessToken);

        }

    }
}

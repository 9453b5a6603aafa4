/*
 * Lets a signed-in user choose a company and branch, then makes the student, teacher or staff
 * master-detail page the app's main page. Each time the page appears, GetCompanyBranches loads the
 * user's companies, selects the first one, and fills the branch picker, the appModules flags and
 * the company's money unit. The two tap handlers repeat that load for the student or the teacher
 * branch kind. The confirm handlers read SelectedType, appModules and the stored roles, save
 * Company_ID, Branch_ID and RoleKind into Helpers.Settings, and replace
 * Application.Current.MainPage.
 */
using Solmedex.Model.Tables;
using Solmedex.Services;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Solmedex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectBranch : ContentPage
    {
        /// <summary>
        /// Module switches for the selected company, refetched on every branch load; a value of "0"
        /// in Student, Teacher or Personel stops Handle_Clicked from entering that role.
        /// </summary>
        Model.AppModules appModules;
        /// <summary>
        /// 1 means student and 2 means teacher or staff; the two tap handlers set it, and it is
        /// only read when confirming while the type grid is shown.
        /// </summary>
        int SelectedType = 1;
        /// <summary>
        /// Result of the last isCustomerTeacherAsync call; if that call throws, the earlier value
        /// stays, so a first failed check still takes the teacher path.
        /// </summary>
        bool IsTeacher = true;
        /// <summary>
        /// Binds the XAML to the page itself and stores CanSwitch as "1" in settings each time the
        /// page is created.
        /// </summary>
        public SelectBranch()
        {
            InitializeComponent();
            BindingContext = this;
            Helpers.Settings.CanSwitch = "1";
        }
        /// <summary>
        /// Runs on every appearance, so coming back to this page reloads the companies and resets
        /// the pickers to the first company. The type grid is shown only when ShowType is "1";
        /// otherwise the role is taken from Helpers.Settings.Roles at confirm time.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            if (Helpers.Settings.ShowType == "1")
            {
                gridType.IsVisible = true;
            }
            else
            {
                gridType.IsVisible = false;
            }

          
                // GetCompanyBranches catches its own exceptions, so nothing escapes this async
                // void override.
                await GetCompanyBranches();
        }
        /// <summary>
        /// Confirm handler with no module or teacher checks: once both pickers have a selection it
        /// stores the ids and opens a page. With the type grid shown, SelectedType chooses student
        /// (RoleKind 1) or teacher (RoleKind 2). Otherwise roles are tested in order: Company,
        /// Branch or Admin only shows an alert and stays here, then Teacher, then Student. A user
        /// with none of these stays on the page.
        /// </summary>
        private async void Button_Clicked(object sender, EventArgs e)
        {
            if (pickerCompany.SelectedItem == null || pickerBranch.SelectedItem == null)
            {
                await DisplayAlert("خطا", "مرکز یا شعبه انتخاب نشده است", "تایید");
                return;
            }
            // The ids are written before any role check, so they stay saved even when no page is
            // opened.
            Helpers.Settings.Company_ID = (pickerCompany.SelectedItem as Pub_Company).Company_ID.ToString();
            Helpers.Settings.Branch_ID = (pickerBranch.SelectedItem as Pub_Branch).Branch_ID.ToString();

            if (Helpers.Settings.ShowType == "1")
            {
                if (SelectedType == 1)
                {
                    Helpers.Settings.RoleKind = "1";
                    Application.Current.MainPage = new Student.StudentMDPage();
                }
                else
                {
                    Helpers.Settings.RoleKind = "2";
                    Application.Current.MainPage = new Teacher.TeacherMDPage();
                }
            }
            else
            {
                if (Helpers.Settings.Roles.Contains("Company") ||
                     Helpers.Settings.Roles.Contains("Branch") ||
                     Helpers.Settings.Roles.Contains("Admin"))
                {
                    await DisplayAlert("error", "Comming soon!", "ok");
                }
                else
                if (Helpers.Settings.Roles.Contains("Teacher"))
                {
                    Helpers.Settings.RoleKind = "2";
                    Application.Current.MainPage = new Teacher.TeacherMDPage();
                }
                else
                if (Helpers.Settings.Roles.Contains("Student"))
                {
                    Helpers.Settings.RoleKind = "1";
                    Application.Current.MainPage = new Student.StudentMDPage();
                }
            }
        }
        /// <summary>
        /// Student type tapped: highlights the student button, then reloads the modules, the
        /// branches of kind "1" and the money unit for the company selected now. The branch
        /// picker's source is replaced with the new list. The cast for cID expects a selected
        /// company, which GetCompanyBranches sets when the company list is not empty.
        /// </summary>
        private async void Handle_Tapped(object sender, EventArgs e)
        {
            SelectedType = 1;
            btnStudent.BackgroundColor = Color.FromHex("#80cbc4");
            btnTeacher.BackgroundColor = Color.White;

            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                ApiCustomer apiCustomer = new ApiCustomer();
                ApiUsers apiUsers = new ApiUsers();
                var cID = (pickerCompany.SelectedItem as Pub_Company).Company_ID;
                // Module flags depend on the company, so they are fetched again with each branch
                // load.
                appModules = await apiUsers.SelectModulesAsync(cID.ToString(), Helpers.Settings.AccessToken);
                List<Pub_Branch> branches =
                    await apiCustomer.SelectAllCustomerBranchWithKindAsync(Helpers.Settings.Username,
                    cID, Helpers.Settings.AccessToken, "1");
                pickerBranch.ItemsSource = branches;
                ApiBase apiBase = new ApiBase();
                string moneyUnit = await apiBase.GetCompanyMoneyUnitAsync(cID.ToString());
                Helpers.Settings.MoneyUnit = moneyUnit;
                // A money unit of "0" selects the rial label; any other value selects toman.
                Helpers.Settings.MoneyUnitText = moneyUnit == "0" ? "ریال" : "تومان";
                // Hidden here and again in the catch, so the overlay is removed whichever way the
                // block ends.
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
            }
            catch (Exception ex)
            {
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                // An error whose message contains "401" is treated as an authorization failure and
                // opens Login; any other error only shows a toast.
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
        /// <summary>
        /// Same as Handle_Tapped but for the teacher or staff type: sets SelectedType to 2 and
        /// loads branches of kind "2".
        /// </summary>
        private async void Handle_Tapped_1(object sender, EventArgs e)
        {
            SelectedType = 2;
            btnTeacher.BackgroundColor = Color.FromHex("#80cbc4");
            btnStudent.BackgroundColor = Color.White;
            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                ApiCustomer apiCustomer = new ApiCustomer();
                ApiUsers apiUsers = new ApiUsers();
                var cID = (pickerCompany.SelectedItem as Pub_Company).Company_ID;
                appModules = await apiUsers.SelectModulesAsync(cID.ToString(), Helpers.Settings.AccessToken);
                List<Pub_Branch> branches =
                    await apiCustomer.SelectAllCustomerBranchWithKindAsync(Helpers.Settings.Username,
                    cID, Helpers.Settings.AccessToken, "2");
                pickerBranch.ItemsSource = branches;
                ApiBase apiBase = new ApiBase();
                string moneyUnit = await apiBase.GetCompanyMoneyUnitAsync(cID.ToString());
                Helpers.Settings.MoneyUnit = moneyUnit;
                Helpers.Settings.MoneyUnitText = moneyUnit == "0" ? "ریال" : "تومان";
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
        /// <summary>
        /// Loads the companies linked to User_ID. When there is at least one, it selects the first
        /// and loads that company's modules, branches and money unit. With ShowType "1" only
        /// branches of kind "1" are listed, matching the default SelectedType of 1; otherwise every
        /// branch of the customer is listed. With an empty company list, the branch picker,
        /// appModules and the money unit keep their earlier values.
        /// </summary>
        private async System.Threading.Tasks.Task GetCompanyBranches()
        {
            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                ApiCustomer apiCustomer = new ApiCustomer();
                ApiUsers apiUsers = new ApiUsers();
                var companies = await apiCustomer.SelectCustomerCompanyAsync(Helpers.Settings.User_ID, Helpers.Settings.AccessToken);
                pickerCompany.ItemsSource = companies;
                if (companies.Count > 0)
                {
                    // The first company is chosen automatically, and its id drives every request
                    // that follows.
                    pickerCompany.SelectedIndex = 0;
                    var cID = companies[0].Company_ID;
                    appModules = await apiUsers.SelectModulesAsync(cID.ToString(), Helpers.Settings.AccessToken);
                    if (Helpers.Settings.ShowType == "1")
                    {
                        List<Pub_Branch> branches =
                            await apiCustomer.SelectAllCustomerBranchWithKindAsync(Helpers.Settings.Username,
                            cID, Helpers.Settings.AccessToken, "1");
                        pickerBranch.ItemsSource = branches;
                    }
                    else
                    {
                        List<Pub_Branch> branches = await apiCustomer.SelectAllCustomerBranchAsync(Helpers.Settings.Username, cID, Helpers.Settings.AccessToken);
                        pickerBranch.ItemsSource = branches;
                    }
                    ApiBase apiBase = new ApiBase();
                    string moneyUnit = await apiBase.GetCompanyMoneyUnitAsync(cID.ToString());
                    Helpers.Settings.MoneyUnit = moneyUnit;
                    Helpers.Settings.MoneyUnitText = moneyUnit == "0" ? "ریال" : "تومان";
                }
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
        private void PickerCompany_SelectedIndexChanged(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// Main confirm handler: checks both pickers, saves the ids, then picks the role page. A
        /// module flag of "0" stops the matching role with an alert. For teacher or staff, the
        /// server is asked whether the customer teaches at the chosen branch; yes leads to
        /// TeacherMDPage with RoleKind 2, no leads to StaffMDPage with RoleKind 3. Before those
        /// pages open, CanEditProfile is fetched for that role; if the fetch throws, the earlier
        /// value is kept and the page still opens.
        /// </summary>
        private async void Handle_Clicked(object sender, EventArgs e)
        {
            if (pickerCompany.SelectedItem == null || pickerBranch.SelectedItem == null)
            {
                await DisplayAlert("خطا", "مرکز یا شعبه انتخاب نشده است", "تایید");
                return;
            }
            // Stored first because the teacher check below reads Branch_ID back from settings.
            Helpers.Settings.Company_ID = (pickerCompany.SelectedItem as Pub_Company).Company_ID.ToString();
            Helpers.Settings.Branch_ID = (pickerBranch.SelectedItem as Pub_Branch).Branch_ID.ToString();
            if (Helpers.Settings.ShowType == "1")
            {
                // SelectedType 1 goes straight to the student page after the module check; no
                // profile-edit flag is fetched on this path.
                if (SelectedType == 1)
                {
                    if (appModules.Student == "0")
                    {
                        await DisplayAlert("پیام", "ماٰژول دانشپذیران فعال نمی باشد", "تایید");
                        return;
                    }
                    Helpers.Settings.RoleKind = "1";

                    Application.Current.MainPage = new Student.StudentMDPage();
                }
                else
                {
                    // The outer catch only hides the overlay; the inner try blocks already handle
                    // their own failures.
                    try
                    {
                        try
                        {
                            DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                            DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                            var customerID = Helpers.Settings.Customer_ID;
                            var branchID = Helpers.Settings.Branch_ID;
                            ApiCustomer apiCustomer = new ApiCustomer();
                            // Example: a customer on the teacher type who does not teach at this
                            // branch gets false here and is sent to the staff page below.
                            IsTeacher = await apiCustomer.isCustomerTeacherAsync(branchID, customerID, Helpers.Settings.AccessToken);
                            DependencyService.Get<ILodingPageService>().HideLoadingPage();
                        }
                        catch (Exception)
                        {
                            DependencyService.Get<ILodingPageService>().HideLoadingPage();
                        }
                        if (IsTeacher)
                        {
                            if (appModules.Teacher == "0")
                            {
                                await DisplayAlert("پیام", "ماٰژول اساتید فعال نمی باشد", "تایید");
                                return;
                            }
                            try
                            {
                                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                                DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                                ApiUsers usr = new ApiUsers();
                                // On failure CanEditProfile keeps whatever it held before, for
                                // example "0" after a logout.
                                Helpers.Settings.CanEditProfile = await usr.TeacherCanEditProfileAsync();
                                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                            }
                            catch (Exception)
                            {
                                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                            }
                            Helpers.Settings.RoleKind = "2";
                            Application.Current.MainPage = new Teacher.TeacherMDPage();
                        }
                        else
                        {
                            if (appModules.Personel == "0")
                            {
                                await DisplayAlert("پیام", "ماٰژول پرسنل فعال نمی باشد", "تایید");
                                return;
                            }
                            try
                            {
                                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                                DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                                ApiUsers usr = new ApiUsers();
                                Helpers.Settings.CanEditProfile = await usr.PersonelCanEditProfileAsync();
                                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                            }
                            catch (Exception)
                            {
                                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                            }
                            Helpers.Settings.RoleKind = "3";
                            Application.Current.MainPage = new Staff.StaffMDPage();
                        }
                    }
                    catch (Exception)
                    {
                        DependencyService.Get<ILodingPageService>().HideLoadingPage();
                    }
                }
            }
            else
            {
                // Without the type grid, Teacher is checked before Student, so a user holding both
                // roles takes the teacher or staff path. A user with neither stays here with the
                // ids already saved.
                if (Helpers.Settings.Roles.Contains("Teacher"))
                {
                    try
                    {
                        DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                        DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                        var customerID = Helpers.Settings.Customer_ID;
                        var branchID = Helpers.Settings.Branch_ID;
                        ApiCustomer apiCustomer = new ApiCustomer();
                        IsTeacher = await apiCustomer.isCustomerTeacherAsync(branchID, customerID, Helpers.Settings.AccessToken);
                        DependencyService.Get<ILodingPageService>().HideLoadingPage();
                    }
                    catch (Exception)
                    {
                        DependencyService.Get<ILodingPageService>().HideLoadingPage();
                    }
                    if (IsTeacher)
                    {
                        if (appModules.Teacher == "0")
                        {
                            await DisplayAlert("پیام", "ماٰژول اساتید فعال نمی باشد", "تایید");
                            return;
                        }
                        try
                        {
                            DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                            DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                            ApiUsers usr = new ApiUsers();
                            Helpers.Settings.CanEditProfile = await usr.TeacherCanEditProfileAsync();
                            DependencyService.Get<ILodingPageService>().HideLoadingPage();
                        }
                        catch (Exception)
                        {
                            DependencyService.Get<ILodingPageService>().HideLoadingPage();
                        }
                        Helpers.Settings.RoleKind = "2";
                        Application.Current.MainPage = new Teacher.TeacherMDPage();
                    }
                    else
                    {
                        if (appModules.Personel == "0")
                        {
                            await DisplayAlert("پیام", "ماٰژول پرسنل فعال نمی باشد", "تایید");
                            return;
                        }
                        try
                        {
                            DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                            DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                            ApiUsers usr = new ApiUsers();
                            Helpers.Settings.CanEditProfile = await usr.PersonelCanEditProfileAsync();
                            DependencyService.Get<ILodingPageService>().HideLoadingPage();
                        }
                        catch (Exception)
                        {
                            DependencyService.Get<ILodingPageService>().HideLoadingPage();
                        }
                        Helpers.Settings.RoleKind = "3";
                        Application.Current.MainPage = new Staff.StaffMDPage();
                    }
                }
                else
                if (Helpers.Settings.Roles.Contains("Student"))
                {

                    // The student path runs the same module gate as the typed flow, but also
                    // fetches the student profile-edit flag before opening the page.
                    if (appModules.Student == "0")
                    {
                        await DisplayAlert("پیام", "ماٰژول دانشپذیران فعال نمی باشد", "تایید");
                        return;
                    }
                    try
                    {
                        DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                        DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                        ApiUsers usr = new ApiUsers();
                        Helpers.Settings.CanEditProfile = await usr.StudentCanEditProfileAsync();
                        DependencyService.Get<ILodingPageService>().HideLoadingPage();
                    }
                    catch (Exception)
                    {
                        DependencyService.Get<ILodingPageService>().HideLoadingPage();
                    }
                    Helpers.Settings.RoleKind = "1";
                    Application.Current.MainPage = new Student.StudentMDPage();
                }
            }
        }
        /// <summary>
        /// Logs out after the user confirms. It clears the user id, token and password, resets the
        /// customer, branch and company ids and CanEditProfile to "0", then makes MainPage the root
        /// page. Roles, ShowType and MoneyUnit are left untouched.
        /// </summary>
        private async void Button2_Clicked(object sender, EventArgs e)
        {
            if (await DisplayAlert("اخطار", "آیا می خواهید از ناحیه کاربری خارج شوید؟", "بله", "خیر"))
            {
                Helpers.Settings.User_ID = "";
                Helpers.Settings.AccessToken = "";
                Helpers.Settings.Customer_ID = "0";
                Helpers.Settings.Password = "";
                Helpers.Settings.Branch_ID = "0";
                Helpers.Settings.Company_ID = "0";
                Helpers.Settings.CanEditProfile = "0";
                Xamarin.Forms.Application.Current.MainPage = new MainPage();
            }
        }
    }
}

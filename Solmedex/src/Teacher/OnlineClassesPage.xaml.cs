/*
 * Teacher screen listing online classes filtered by department and term, loaded as a cascade. On
 * first appearance with internet access, GetClasses fetches departments, prepends an all entry
 * with ID 0 and selects it; that selection raises PickerDepartment_SelectedIndexChanged, which
 * fetches terms, prepends an all term with ID 0 and selects it, which in turn raises
 * PickerTerm_SelectedIndexChanged to fetch the classes. FooterIsVisible marks an empty result, and
 * because it raises no change notification each handler resets BindingContext to push it to the
 * bindings. Tapping a class opens ClassRoomsPage with that class's ID.
 */
using Plugin.FirebasePushNotification;
using Solmedex.Helpers;
using Solmedex.Model.Tables;
using Solmedex.Model.Views;
using Solmedex.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using XF.Material.Forms.UI.Dialogs;

namespace Solmedex.Teacher
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OnlineClassesPage : ContentPage
    {
        public OnlineClassesPage()
        {
            InitializeComponent();

        }



        /// <summary>
        /// Marks the empty-list state; the setter raises no PropertyChanged, so each change is
        /// followed by clearing and resetting BindingContext.
        /// </summary>
        public bool FooterIsVisible { get; private set; }
        /// <summary>
        /// Limits loading to the first OnAppearing, so returning from ClassRoomsPage keeps the
        /// current filters and list.
        /// </summary>
        bool _firstAppearance = true;

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            if (_firstAppearance)
            {
                _firstAppearance = false;
                // When offline on first appearance only a message is shown, and since
                // _firstAppearance is already false, later appearances do not retry.
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    await GetClasses();

                }
                else
                {
                    string Message = "اینترنت شما قطع است";
                    DependencyService.Get<IMessage>().ShortTime(Message);
                }
            }
        }



        async Task GetClasses()
        {

            try
            {
                // The loading page is initialised only here; the picker handlers just show and
                // hide it and rely on this setup having run.
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();

                ApiTeacher classRequest = new ApiTeacher();
          
                var departments = await classRequest.SelectAllDepartmentAsync(Settings.Company_ID, Settings.Branch_ID, Settings.AccessToken);
                

                // The all entry is added only when at least one department came back, so an empty
                // result leaves the picker empty and shows the footer.
                if (departments.Count > 0)
                {
                    Pub_Department all = new Pub_Department() { Department_ID = 0, Department_Name = "همه" };
                    departments.Insert(0, all);
                }
                pickerDepartment.ItemsSource = departments;
                if (departments.Count > 0) {
                    // Setting the index raises SelectedIndexChanged, which starts the term request
                    // for the all department.
                    pickerDepartment.SelectedIndex = 0;

                } else {
                    FooterIsVisible = true;
                    BindingContext = null;
                    BindingContext = this;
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

        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {


            // The class ID is read from the Label named lblClassID inside the tapped Frame, so the
            // sender must be a Frame that contains that label.
            string ID = ((sender as Frame).FindByName("lblClassID") as Label).Text;

            await Navigation.PushAsync(new ClassRoomsPage(ID));


        }


        private async void PickerDepartment_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Does nothing while no department is selected.
            if (pickerDepartment.SelectedItem != null)
            {
                try
                {
                    DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                    ApiTeacher request = new ApiTeacher();

                    // The all entry is sent as "0", the same way as any other department ID.
                    string DepartmentID = (pickerDepartment.SelectedItem as Pub_Department).Department_ID.ToString();
                    var terms = await request.SelectAllTermAsync(Settings.Company_ID, 
                        DepartmentID, Settings.Branch_ID, Settings.AccessToken);

                    // An all term with ID 0 is placed first even when the request returns no
                    // terms.
                    Edu_Term all = new Edu_Term() { Term_ID = 0, Term_Name = "همه" };
                    terms.Insert(0, all);
                    pickerTerm.ItemsSource = terms;
                    if (terms.Count > 0) {
                        DependencyService.Get<ILodingPageService>().HideLoadingPage();

                        // Selecting it raises PickerTerm_SelectedIndexChanged, which loads the
                        // classes for the current department and term.
                        pickerTerm.SelectedIndex = 0;

                    } else {
                        FooterIsVisible = true;
                        BindingContext = null;
                        BindingContext = this;
                        List<OnlineClass> onlineClassList = new List<OnlineClass>();
                        onlineClassList.Clear();
                        ClassesListView.ItemsSource = onlineClassList;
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
        }

        private async void PickerTerm_SelectedIndexChanged(object sender, EventArgs e)
        {


            // Both pickers need a selection; otherwise the list is left as it is and only the
            // empty footer is shown.
            if (pickerDepartment.SelectedItem != null && pickerTerm.SelectedItem != null)
            {
                try
                {
                    DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                    ApiTeacher request = new ApiTeacher();

                    string DepartmentID = (pickerDepartment.SelectedItem as Pub_Department).Department_ID.ToString();
                    string TermID = (pickerTerm.SelectedItem as Edu_Term).Term_ID.ToString();
                    var onlineClassList = new List<OnlineClass>();
                    // The request combines Settings.Customer_ID and Branch_ID with the chosen
                    // department and term IDs, with 0 passed for an all choice.
                    onlineClassList = await request.SelectAllOnlineClassAsync(Settings.Customer_ID,
                        DepartmentID, TermID,Settings.Branch_ID, Settings.AccessToken);


                    ClassesListView.ItemsSource = onlineClassList;

                    // For example, 3 classes give false and the list shows, while 0 give true and
                    // the footer shows.
                    FooterIsVisible = onlineClassList.Count > 0 ? false : true;

                    // Clearing and then resetting BindingContext makes bindings reread
                    // FooterIsVisible, which raises no notification of its own.
                    BindingContext = null;
                    BindingContext = this;


                    DependencyService.Get<ILodingPageService>().HideLoadingPage();

                }
                catch (Exception ex)
                {
                    DependencyService.Get<ILodingPageService>().HideLoadingPage();

                    // "401" in the exception message opens the login page; other errors show a
                    // generic message without the exception text.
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
            else
            {
                FooterIsVisible = true;
                BindingContext = null;
                BindingContext = this;
            }
        }
    }
}

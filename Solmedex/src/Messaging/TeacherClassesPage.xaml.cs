/*
 * Lets a teacher narrow down classes through cascading pickers and choose students from one class,
 * returning them as a recipient list to the caller of Show. The cascade runs department, then
 * term, then status. Show pushes the page onto the navigation passed in and awaits a
 * TaskCompletionSource. Tapping a class opens SelectStudentPage with the initial recipients, and a
 * non-null result pops this page and completes that task. Departments load once, on first
 * appearance; selecting the first department and then the first term runs the change handlers in
 * turn until the class list is fetched. An empty result at any level shows the footer by rebinding
 * the page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Solmedex.Helpers;
using Solmedex.Model.Tables;
using Solmedex.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Runtime.CompilerServices;
using Xamarin.Essentials;
using Solmedex.Model;
using Solmedex.Model.Views;

namespace Solmedex.Messaging
{
    public partial class TeacherClassesPage : ContentPage
    {
        /// <summary>
        /// Created by Show and completed by the tap handler with the chosen recipients. It is null
        /// until Show runs, hence the null-conditional on SetResult.
        /// </summary>
        TaskCompletionSource<List<Recipient>> _tcs;
        List<Recipient> RecipientList { get; set; }
        /// <summary>
        /// Recipients given to the constructor, passed unchanged to every SelectStudentPage opened
        /// from here.
        /// </summary>
        List<Recipient> FirstRecipientList { get; set; }
        /// <summary>
        /// Navigation used both to push this page in Show and to pop it once students are chosen.
        /// It is supplied by the caller and is not necessarily this page's own Navigation.
        /// </summary>
        INavigation navi;
        /// <summary>
        /// Limits the department load to the first appearance, so returning from SelectStudentPage
        /// or Login does not reset the pickers or refetch.
        /// </summary>
        private bool _firstAppearance = true;
        /// <summary>
        /// Raises no change notification; the handlers reassign BindingContext after setting it.
        /// </summary>
        public bool FooterIsVisible { get; private set; }
        public TeacherClassesPage(List<Recipient> recipients, INavigation navpage)
        {
            InitializeComponent();
            navi = navpage;
            FirstRecipientList = recipients;

            // The status choices are fixed here; their IDs 0, 1 and 2 are sent as the status
            // argument when classes are fetched.
            List<StaticPickerModel> pickerStatuses = new List<StaticPickerModel>
                {
                    new StaticPickerModel { ID = 0, Name = "درحال برگزاری" },
                    new StaticPickerModel { ID = 1, Name = "منتظر برگزاری" },
                    new StaticPickerModel { ID = 2, Name = "خاتمه یافته" }
                };

            this.pickerStatus.ItemsSource = pickerStatuses;
        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (_firstAppearance)
            {
                _firstAppearance = false;
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    await GetClasses();
                }
                else
                {
                    string toast = "اینترنت شما قطع است";
                    DependencyService.Get<IMessage>().ShortTime(toast);
                }

            }
        }
        async Task GetClasses()
        {
            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                ApiTeacher apiTeacher= new ApiTeacher();

                var Departments = await apiTeacher.SelectAllDepartmentAsync(Settings.Company_ID, Settings.Branch_ID, Settings.AccessToken);

                this.pickerDepartment.ItemsSource = Departments;
                // Selecting the first department raises PickerDepartment_SelectedIndexChanged,
                // which starts the term load. With no departments the cascade stops and only the
                // footer is shown.
                if (Departments.Count > 0)
                {
                    this.pickerDepartment.SelectedIndex = 0;
                }
                else
                {
                    FooterIsVisible = true;
                    // Clearing and then reassigning BindingContext makes bindings reread
                    // FooterIsVisible, which does not notify on its own.
                    this.BindingContext = null;
                    this.BindingContext = this;
                }

                DependencyService.Get<ILodingPageService>().HideLoadingPage();
            }
            catch (Exception ex)
            {
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                // A "401" in the message sends the user to Login; other failures show a generic
                // error toast.
                if (ex.Message.Contains("401"))
                {
                    await this.Navigation.PushAsync(new Login());
                }
                else
                {
                    DependencyService.Get<IMessage>().ShortTime("متاسفانه خطایی رخ داده است");
                }
            }
        }
        public async Task<List<Recipient>> Show()
        {
            _tcs = new TaskCompletionSource<List<Recipient>>();

            // The page is pushed first and the task awaited after, so the caller resumes only once
            // the tap handler sets a result.
            await navi.PushAsync(this);

            return await _tcs.Task;
        }
        async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            var frame = sender as Frame;

            // The class ID is read from the Text of a label named lblClassID inside the tapped
            // frame, so the row template must contain that label.
            var ClassId = frame.FindByName<Label>("lblClassID").Text;

            SelectStudentPage select = new SelectStudentPage(FirstRecipientList, this.Navigation, ClassId);
            var data = await select.Show();
            // A null result leaves this page open so another class can be chosen.
            if (data != null)
            {
                RecipientList = data;
                // Pops before completing the task, so the caller resumes with this page already
                // off the stack.
                await navi.PopAsync();
                _tcs?.SetResult(RecipientList);
            }
        }
        async void PickerDepartment_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Skips the term load while no department is selected.
            if (pickerDepartment.SelectedItem !=null)
            {
                try
                {
                    DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                    ApiTeacher apiTeacher= new ApiTeacher();

                    var depID = (pickerDepartment.SelectedItem as Pub_Department).Department_ID.ToString();
                    // The term list depends on the selected department's Department_ID, sent as
                    // text together with company and branch from Settings.
                    var Terms = await apiTeacher.SelectAllTermAsync(Settings.Company_ID, depID, Settings.Branch_ID, Settings.AccessToken);

                    this.pickerTerm.ItemsSource = Terms;
                    if (Terms.Count > 0)
                    {
                        DependencyService.Get<ILodingPageService>().HideLoadingPage();
                        // Selecting the first term raises PickerTerm_SelectedIndexChanged, which
                        // carries the cascade on to the class query.
                        this.pickerTerm.SelectedIndex = 0;
                    }
                    else
                    {
                        FooterIsVisible = true;
                        this.BindingContext = null;
                        this.BindingContext = this;
                        List<Classes> ClassesAll = new List<Classes>();
                        ClassesAll.Clear();
                        // With no terms the class list is replaced by an empty list, so classes
                        // from the previous department do not stay on screen.
                        this.ClassesListView.ItemsSource = ClassesAll;
                    }

                    DependencyService.Get<ILodingPageService>().HideLoadingPage();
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
                        DependencyService.Get<IMessage>().ShortTime("متاسفانه خطایی رخ داده است");
                    }
                }

            }
        }
        void PickerTerm_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Defaults the status to its first entry so that all three selections exist. The
            // status handler is then called directly so classes reload for the new term.
            if (this.pickerStatus.SelectedItem == null)
            {
                this.pickerStatus.SelectedIndex = 0;
            }
            pickerStatus_SelectedIndexChanged(sender, e);
        }
        async void pickerStatus_SelectedIndexChanged(object sender, EventArgs e)
        {
            // All three pickers need a selection; if any is null, the current class list is left
            // as it is.
            if (pickerDepartment.SelectedItem != null && pickerTerm.SelectedItem != null && pickerStatus.SelectedItem != null)
            {
                try
                {
                    DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                    ApiTeacher apiTeacher= new ApiTeacher();

                    var depID = (pickerDepartment.SelectedItem as Pub_Department).Department_ID.ToString();
                    var termID = (pickerTerm.SelectedItem as Edu_Term).Term_ID.ToString();
                    var statusID = (pickerStatus.SelectedItem as StaticPickerModel).ID.ToString();

                    // The query combines company, customer and branch from Settings with the three
                    // picker IDs converted to text.
                    var classes = await apiTeacher.SelectAllClassesAsync(Settings.Company_ID, Settings.Customer_ID, depID, termID, Settings.Branch_ID, statusID, Settings.AccessToken);

                    this.ClassesListView.ItemsSource = classes;
                    // An empty class list shows the footer, and the rebind below makes the change
                    // visible.
                    this.FooterIsVisible = classes.Count == 0;
                    this.BindingContext = null;
                    this.BindingContext = this;
                    DependencyService.Get<ILodingPageService>().HideLoadingPage();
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
                        DependencyService.Get<IMessage>().ShortTime("متاسفانه خطایی رخ داده است");
                    }
                }

            }
        }


    }
}

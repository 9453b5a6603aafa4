/*
 * Lets the user pick message recipients from a class's students and returns the choice through an
 * awaited Task. Show pushes the page on the given navigation and waits on a TaskCompletionSource.
 * BtnConfirm_Clicked completes that source after popping the page. Students load once, on the
 * first appearance, and start out selected if they are already among the passed recipients. The
 * result keeps recipients from outside this class and adds the students that are selected.
 */
using Solmedex.Helpers;
using Solmedex.Model;
using Solmedex.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Solmedex.Messaging
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectStudentPage : ContentPage
    {
        /// <summary>
        /// Recipients chosen earlier. A null value becomes an empty list, so the Any and Where
        /// calls below always have a list to work on.
        /// </summary>
        private readonly List<Recipient> recipients;
        /// <summary>
        /// Used for both the push in Show and the pop on confirm, instead of the page's own
        /// Navigation.
        /// </summary>
        private readonly INavigation navi;
        private readonly string classId;
        /// <summary>
        /// Starts empty. If loading fails or never runs, confirming keeps every earlier recipient
        /// and adds nobody.
        /// </summary>
        private List<Recipient> students = new List<Recipient>();
        /// <summary>
        /// Created by Show. If the page is pushed some other way, it stays null and confirming only
        /// pops the page.
        /// </summary>
        private TaskCompletionSource<List<Recipient>> _tcs;
        private bool _firstAppearance = true;
        public bool FooterIsVisible { get; private set; }

        public SelectStudentPage(List<Recipient> recipients, INavigation navpage, string classId)
        {
            InitializeComponent();
            this.recipients = recipients ?? new List<Recipient>();
            navi = navpage;
            this.classId = classId;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (_firstAppearance)
            {
                _firstAppearance = false;
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    DependencyService.Get<IMessage>().ShortTime("اینترنت شما قطع است");
                    return;
                }
                await GetStudents();
            }
        }

        private async Task GetStudents()
        {
            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                students = await new ApiTeacher().SelectClassStudentsAsync(classId, Settings.AccessToken);
                foreach (var student in students)
                {
                    // Matched by Customer_ID, so a student counts as selected even when the
                    // earlier recipient is a different object.
                    student.IsSelected = recipients.Any(r => r.Customer_ID == student.Customer_ID);
                }
                StudentsListView.ItemsSource = students;
                FooterIsVisible = students.Count == 0;
                BindingContext = null;
                BindingContext = this;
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

        private void StudentsListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var student = e.Item as Recipient;
            student.IsSelected = !student.IsSelected;
            // Resetting ItemsSource redraws the rows, because Recipient raises no change
            // notification for IsSelected.
            StudentsListView.ItemsSource = null;
            StudentsListView.ItemsSource = students;
        }

        private async void BtnConfirm_Clicked(object sender, EventArgs e)
        {
            // Example: recipients are A, from another class, and B; students are B and C, with
            // only C selected. A is kept because no student has its id, B is dropped because it
            // was deselected, and the result is A, C.
            var chosen = recipients.Where(r => students.All(s => s.Customer_ID != r.Customer_ID))
                .Concat(students.Where(s => s.IsSelected)).ToList();
            // The page is popped before the result is set, so the caller resumes with this page
            // already removed.
            await navi.PopAsync();
            _tcs?.SetResult(chosen);
        }

        public async Task<List<Recipient>> Show()
        {
            _tcs = new TaskCompletionSource<List<Recipient>>();
            await navi.PushAsync(this);
            return await _tcs.Task;
        }
    }
}

/*
 * Lists the signed-in student's online class registrations and opens ClassRoomsPage when a row, a
 * frame or a button in a row is tapped. On the first appearance only, and only with internet
 * access, GetRegistrations shows a loading overlay and fetches the list with the stored customer,
 * branch and token settings. It then binds the list to ClassesListView and sets FooterIsVisible
 * when the list is empty. A failure whose message contains 401 pushes the login page; any other
 * failure shows a long error message.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Solmedex.Helpers;
using Solmedex.Model.Views;
using Solmedex.Services;
using Solmedex.Model;


namespace Solmedex.Student
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OnlineClassesPage : ContentPage
    {
        /// <summary>
        /// Read by XAML bindings; it raises no change notification, so GetRegistrations resets
        /// BindingContext after setting it.
        /// </summary>
        public bool FooterIsVisible { get; private set; }
        /// <summary>
        /// Cleared on the first OnAppearing, so coming back from a pushed page does not fetch the
        /// list again.
        /// </summary>
        bool _firstAppearance = true;
        public OnlineClassesPage()
        {
            InitializeComponent();
            BindingContext = this;
            // Clears the selection after every tap, so the row does not stay highlighted and the
            // same row can be tapped again.
            ClassesListView.ItemTapped += (sender, e) =>
            {
                if (e.Item == null)
                    return;
                var view = sender as ListView;
                if (view != null)
                    view.SelectedItem = null;
            };
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (_firstAppearance)
            {
                _firstAppearance = false;
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    await GetRegistrations();
                }
                else
                {
                    string ErrMsg = "اینترنت شما قطع است";
                    DependencyService.Get<IMessage>().ShortTime(ErrMsg);
                }
            }
        }

        private async System.Threading.Tasks.Task GetRegistrations()
        {
            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();

                ApiStudent Service = new ApiStudent();
                List<RegistrationStudent> regs = await Service.SelectAllOnlineClassAsync(Settings.Customer_ID, Settings.Branch_ID, Settings.AccessToken);
                ClassesListView.ItemsSource = regs;
                FooterIsVisible = regs.Count == 0;

                // Setting BindingContext to null and back makes every binding re-read this page,
                // which is how the new FooterIsVisible value reaches the view.
                BindingContext = null;
                BindingContext = this;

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
        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // The label is found through the frame's name scope, and its BindingContext is the
            // row's RegistrationStudent; this handler navigates with Registration_Class_Ref, while
            // the other two handlers use Class_ID.
            var lblRegistrationID = (sender as Frame).FindByName<Label>("lblRegistrationID");
            var reg = lblRegistrationID.BindingContext as RegistrationStudent;
            var classId = reg.Registration_Class_Ref.ToString();
            
            await this.Navigation.PushAsync(new ClassRoomsPage(classId));
        }
        private async void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var cls = e.Item as RegistrationStudent;
            await this.Navigation.PushAsync(new ClassRoomsPage(cls.Class_ID.ToString()));

        }
        private async void MaterialButton_ClickedAsync(object sender, EventArgs e)
        {
            var button = (sender as XF.Material.Forms.UI.MaterialButton);
            var reg = button.BindingContext as RegistrationStudent;
            await this.Navigation.PushAsync(new ClassRoomsPage(reg.Class_ID.ToString()));
        }
    }
}

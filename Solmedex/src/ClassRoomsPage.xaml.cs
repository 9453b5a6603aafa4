/*
 * Lists the rooms of the class whose id is passed to the constructor, and opens a tapped room's
 * URL through the platform launcher. Rooms load once, on the first appearance with internet,
 * through GetRooms. GetRooms also sets FooterIsVisible when the list is empty and re-binds the
 * page so the footer updates.
 */
using Solmedex.Helpers;
using Solmedex.Model.Tables;
using Solmedex.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Solmedex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClassRoomsPage : ContentPage
    {
        /// <summary>
        /// Passed unchanged as the class key to SelectClassRoomsAsync.
        /// </summary>
        private readonly string classId;
        private bool _firstAppearance = true;
        public bool FooterIsVisible { get; private set; }

        public ClassRoomsPage(string classId)
        {
            InitializeComponent();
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
                await GetRooms();
            }
        }

        private async Task GetRooms()
        {
            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                var rooms = await new ApiBase().SelectClassRoomsAsync(classId, Settings.AccessToken);
                RoomsListView.ItemsSource = rooms;
                // Example: an empty room list sets the flag to true. Because the property raises
                // no change notification, the BindingContext is cleared and reassigned below so
                // the footer actually appears.
                FooterIsVisible = rooms.Count == 0;
                BindingContext = null;
                BindingContext = this;
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
            }
            catch (Exception ex)
            {
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                // Any exception whose message mentions 401 leads to the Login page. Every other
                // failure only shows a message and leaves the list unchanged.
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

        private async void RoomsListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // The tapped item is an Edu_ClassRoom from GetRooms. Its ClassRoom_Url is handed to
            // Launcher.OpenAsync, which opens it in the system's handler.
            await Launcher.OpenAsync((e.Item as Edu_ClassRoom).ClassRoom_Url);
        }
    }
}

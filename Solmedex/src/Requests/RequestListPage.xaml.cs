/*
 * Lists the company's requests and, when one is tapped, shows its comments in a second list. Both
 * lists are fetched through ApiAdmin while a loading overlay is shown. The requests load only on
 * the page's first appearance, and FooterIsVisible tells the XAML bindings whether that list came
 * back empty. Both loads share ShowError, which hides the overlay and then either pushes the login
 * page on a 401 or shows a generic message.
 */
using Solmedex.Helpers;
using Solmedex.Model.Tables;
using Solmedex.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Solmedex.Requests
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RequestListPage : ContentPage
    {
        /// <summary>
        /// This flag is set false before the network check, so coming back to this page, for
        /// example from the login page, never reloads the requests.
        /// </summary>
        private bool _firstAppearance = true;
        public bool FooterIsVisible { get; private set; }

        public RequestListPage()
        {
            InitializeComponent();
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
                await GetRequests();
            }
        }

        private async Task GetRequests()
        {
            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                ApiAdmin apiAdmin = new ApiAdmin();
                var requests = await apiAdmin.SelectCompanyRequestsAsync(Settings.Company_ID, Settings.AccessToken);
                RequestListView.ItemsSource = requests;
                // An empty reply makes the footer visible; a reply with three requests hides it.
                FooterIsVisible = requests.Count == 0;
                // FooterIsVisible raises no change notification. Clearing the binding context and
                // setting it back to this page makes the bindings read the new value; setting it
                // to the same object alone would not.
                BindingContext = null;
                BindingContext = this;
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
            }
            catch (Exception ex)
            {
                await ShowError(ex);
            }
        }

        private async void RequestListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var request = e.Item as Req_Request;
            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                ApiAdmin apiAdmin = new ApiAdmin();
                CommentListView.ItemsSource = await apiAdmin.SelectRequestCommentsAsync(request.Request_ID.ToString(), Settings.AccessToken);
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
            }
            catch (Exception ex)
            {
                await ShowError(ex);
            }
        }

        private async Task ShowError(Exception ex)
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

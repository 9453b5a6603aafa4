/*
 * A page that lists every free exam detail record for the current customer and branch, loaded once
 * on first appearance. Tapping a row reads the detail ID from a named label inside the row's frame
 * and opens FreeExamDtlTab for that ID. An empty result shows the footer, a 401 opens Login, and
 * other failures show a fixed message.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Solmedex.Helpers;
using Solmedex.Model.Views;
using Solmedex.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Solmedex.Student
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FreeExamsPage : ContentPage
    {
        public bool FooterIsVisible { get; private set; }

        private bool _firstAppearance = true;
        public FreeExamsPage()
        {
            InitializeComponent();
            // Setting the context here lets bindings resolve before the first load; GetFreeExams
            // resets it after the data arrives.
            BindingContext = this;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (_firstAppearance)
            {
                _firstAppearance = false;
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    await GetFreeExams();
                }
                else
                {
                    var msg = "اینترنت شما قطع است";
                    DependencyService.Get<IMessage>().ShortTime(msg);
                }
            }
        }

        private async Task GetFreeExams()

        {
            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                ApiStudent api = new ApiStudent();
                // The two "0" arguments sit beside the customer and branch IDs in the request.
                var res = await api.SelectAllFreeExamDetailsAsync(Settings.Customer_ID, Settings.Branch_ID,"0", "0",
                    Settings.AccessToken);

                ExamsListView.ItemsSource = res;
                // The footer shows only when the list is empty.
                FooterIsVisible = (res.Count == 0);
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
                DependencyService
                    .Get<IMessage>()
                    .LongTime("متاسفانه خطایی رخ داده است");
            }
        }


        private async void Handle_Tapped(object sender, EventArgs e)
        {
            // The row's Frame is searched for the label named lblFreeExamDtl_ID, whose text is the
            // detail ID passed to the tab page.
            var label = (Label) (sender as Frame).FindByName("lblFreeExamDtl_ID");
            var page = new FreeExamDtlTab(label.Text);
            await Navigation.PushAsync(page);
        }
    }
}

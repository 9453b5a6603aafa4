using Plugin.FirebasePushNotification;
using Solmedex.Helpers;
using Solmedex.Model.Views;
using Solmedex.Services;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Solmedex.Teacher
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaymentsPage : ContentPage
    {
        /// <summary>
        /// FinalSalary, Paid and Remain hold totals that are already formatted with "N0" (thousands
        /// separators, no decimals), so a sum of 1234567.8 shows as "1,234,568".
        /// </summary>
        public string FinalSalary { get; private set; }
        public string Paid { get; private set; }
        public string Remain { get; private set; }

        /// <summary>
        /// True only when the service returned an empty list; the footer binds to it.
        /// </summary>
        public bool FooterIsVisible { get; private set; }
        private bool _firstAppearance = true;
        public PaymentsPage()
        {
            InitializeComponent();
            // PaymentDetailsPage sends "RefreshPersPayment" to reload the list here. When offline
            // the message is ignored and nothing is shown.
            MessagingCenter.Subscribe<PaymentDetailsPage>(this, "RefreshPersPayment", (sender) =>
            {
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    GetPayments().ConfigureAwait(true);

                }
            });
        }

        /// <summary>
        /// Data loads only on the first appearance, so coming back from PaymentDetailsPage does not
        /// reload. Later refreshes arrive through the message subscription.
        /// </summary>
        protected async override void OnAppearing()
        {
            base.OnAppearing();
            if (_firstAppearance)
            {
                _firstAppearance = false;



                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    await GetPayments();
                }
                else
                {
                    DependencyService.Get<IMessage>().ShortTime("اینترنت شما قطع است");
                }
            }
        }

        private async Task GetPayments()
        {
            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                var apiTeacher = new ApiTeacher();
                var result =await apiTeacher.SelectAllPersonelPaymentAsync(Settings.Company_ID, Settings.Branch_ID, Settings.Customer_ID,Settings.AccessToken);
                // A null result keeps the previous totals and list on screen.
                if (result!=null)
                {
                    FinalSalary = result.Sum(x=>x.Payable).ToString("N0");
                    Paid = result.Sum(x => x.PricePaying).ToString("N0");
                    Remain = result.Sum(x => x.Remained).ToString("N0");
                    PaymentsListView.ItemsSource = result;
                    FooterIsVisible = result.Count == 0;
                    // These properties raise no change notification. Setting the context to null
                    // and back forces every binding to read them again.
                    BindingContext = null;
                    BindingContext = this;
                }

                DependencyService.Get<ILodingPageService>().HideLoadingPage();
            }
            catch (Exception ex)
            {
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                // A 401 is detected from the exception text and sends the user to Login.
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

        private async void Handle_Clicked(object sender, EventArgs e)
        {
            var payment = (sender as Frame).BindingContext as PersonelPayment;
            var page = new PaymentDetailsPage
            {
                BindingContext = payment
            };
            await Navigation.PushAsync(page);
        }
    }
}

/*
 * A page that loads a free exam's detail record by its ID and lists the payments made for it. The
 * detail load runs first because its FreeExamDtl_ID keys the payment query, and the loaded record
 * is kept for the pay button. Loading happens on the first appearance only, and again whenever a
 * CreditPaymentPage sends "RefreshExamPayment". A 401 in the error message sends the user to
 * Login; any other failure shows a message.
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
    public partial class FreeExamDtlPage : ContentPage
    {
        /// <summary>
        /// True only when the payment list came back empty.
        /// </summary>
        public bool FooterIsVisible { get; private set; }
        /// <summary>
        /// Set by GetExamPayments; Handle_Clicked reads its ID, so the pay button needs a load to
        /// have finished first.
        /// </summary>
        public FreeExamDetails _freeExamDetails { get; set; }
        public string FID { get; set; }
        private bool _firstAppearance = true;
        public FreeExamDtlPage(string feId)
        {
            InitializeComponent();
            FID = feId;
            // The subscription lets the payment page trigger a reload here after a payment. The
            // task is discarded, so errors are handled only by GetExamPayments' own catch.
            MessagingCenter.Subscribe<CreditPaymentPage>(this, "RefreshExamPayment", (sender) =>
            {
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                    _ = GetExamPayments().ConfigureAwait(true);
            });
            // Clearing the selection after each tap keeps rows from staying highlighted and lets
            // the same row fire ItemTapped again.
            ExamListView.ItemTapped += (sender, e) =>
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
            // The guard stops a reload each time the user returns from a pushed page; later
            // refreshes come only through the message subscription.
            if (_firstAppearance)
            {
                _firstAppearance = false;
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    await GetExamPayments();
                }
                else
                {
                    var msg = "اینترنت شما قطع است";
                    DependencyService.Get<IMessage>().ShortTime(msg);
                }
            }
        }
        private async Task GetExamPayments()

        {
            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                ApiStudent apiStudent = new ApiStudent();
                // The payment query needs FreeExamDtl_ID from this record, so the two calls must
                // run in this order.
                _freeExamDetails = await apiStudent.SelectFreeExamDetailsAsync(FID, Settings.AccessToken);
                var res = await apiStudent.SelectExamPaymentsAsync(Settings.Customer_ID, Settings.Branch_ID, _freeExamDetails.FreeExamDtl_ID.ToString(), Settings.AccessToken);
                ExamListView.ItemsSource = res;
                FooterIsVisible = (res.Count == 0);
                // Resetting to null and back makes every binding re-read FooterIsVisible and
                // _freeExamDetails after they change.
                BindingContext = null;
                BindingContext = this;
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
            }
            catch (Exception ex)
            {
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                // A 401 is detected only by its text in the exception message.
                if (ex.Message.Contains("401"))
                {
                    await Navigation.PushAsync(new Login());
                }
                else
                    DependencyService
                        .Get<IMessage>()
                        .LongTime("متاسفانه خطایی رخ داده است" + ex.Message);
            }
        }

        private async void Handle_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new CreditPaymentPage(_freeExamDetails.FreeExamDtl_ID.ToString(), "exam"));
        }
    }
}

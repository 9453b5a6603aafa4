/*
 * Shows the financial summary and the payment history for one waiting-list entry. It also decides
 * whether the student may pay. GetWaitinglist fetches the entry, fills the string properties the
 * XAML binds to, loads the payment list and sets CanPayment and FooterIsVisible. It then reassigns
 * BindingContext so the bindings refresh. This happens on the first online appearance, and again
 * whenever a CreditPaymentPage sends "RefreshWaitPayment". The pay button opens CreditPaymentPage
 * for this entry in "wait" mode.
 */
using System;
using System.Linq;
using Solmedex.Helpers;
using Solmedex.Model;
using Solmedex.Model.Views;
using Solmedex.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Solmedex.Student
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WaitPaymentsPage : ContentPage
    {
        #region Public POperty

        /// <summary>
        /// These label properties hold amounts already formatted with "N0". They raise no change
        /// notice, so they are seen only after the BindingContext reset in GetWaitinglist.
        /// </summary>
        public string LblRegistration_Salary { get; private set; }
        public string LblRegistration_Stuff { get; private set; }
        public string LblRegistration_Discount { get; private set; }
        public string LblTax { get; private set; }
        public string LblForceTax { get; private set; }
        public string LblCancelWage { get; private set; }
        public string LblRegistration_FinalSalary { get; private set; }
        public string LblRegistration_Paid { get; private set; }
        public string LblRegistration_Remain { get; private set; }
        public string LblCourseName { get; set; }
        /// <summary>
        /// True only when there is a positive final amount, the entry is not registered, and some
        /// amount remains. The rule is set in GetWaitinglist.
        /// </summary>
        public bool CanPayment { get; set; }
        public bool FooterIsVisible { get; private set; }

        #endregion

        #region Private

        private string waitID;
        private WaitingList regModel;

        private bool _firstAppearance = true;

        #endregion

        #region Constructor

        /// <summary>
        /// Builds the page and attaches a tap handler that only clears the selection, so rows stay
        /// unhighlighted and can be tapped again.
        /// </summary>
        public WaitPaymentsPage()
        {
            InitializeComponent();

            PaymentsListView.ItemTapped += (sender, e) =>
            {
                if (e.Item == null)
                {
                    return;
                }
                else
                {
                    if (sender is ListView)
                    {
                        ((ListView)sender).SelectedItem = null;
                    }
                }
            };
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so the XAML controls and the tap handler
        /// exist before the message subscription is made.
        /// </summary>
        public WaitPaymentsPage(string waitID) : this()
        {
            this.waitID = waitID;

            // Reloads this entry when a CreditPaymentPage publishes "RefreshWaitPayment", if the
            // device is online. The returned task is not awaited.
            MessagingCenter.Subscribe<CreditPaymentPage>(this, "RefreshWaitPayment", sender =>
            {
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    GetWaitinglist(waitID).ConfigureAwait(true);
                }
            });
        }

        #endregion

        #region Event

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            if (_firstAppearance)
            {
                _firstAppearance = false;

                // Check the current connectivity...
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    await GetWaitinglist(waitID);
                }
                else
                {
                    string txt = "اینترنت شما قطع است";
                    DependencyService.Get<IMessage>().ShortTime(txt);
                }
            }
        }

        #endregion

        #region Method

        private async Task GetWaitinglist(string wID)
        {
            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();

                ApiStudent api = new ApiStudent();

                // When the call returns null, nothing below runs except hiding the overlay, so the
                // earlier values and bindings stay as they were.
                regModel = await api.SelectWaitingListAsync(wID, Settings.AccessToken);

                if (regModel != null)
                {
                    LblCourseName = regModel.Course_Name;
                    LblRegistration_Salary = regModel.WaitingList_Salary.ToString("N0");
                    LblRegistration_Stuff = regModel.WaitingList_Stuff.ToString("N0");
                    LblRegistration_Discount = regModel.WaitingList_Discount.ToString("N0");
                    LblRegistration_FinalSalary = regModel.WaitingList_FinalSalary.ToString("N0");

                    // The paid amount is derived, not fetched. For example, a final salary of
                    // 1,000,000 with 400,000 remaining gives 600,000 paid.
                    var paid = regModel.WaitingList_FinalSalary - regModel.WaitingList_Remain;
                    LblRegistration_Paid = paid.ToString("N0");

                    LblRegistration_Remain = regModel.WaitingList_Remain.ToString("N0");

                    // The payment list is requested only after the entry itself loads. It uses the
                    // same api instance and token.
                    var lst = await api.SelectWaitPaymentsAsync(wID, Settings.AccessToken);
                    PaymentsListView.ItemsSource = lst;

                    // For example, a final salary of 1,000,000 that is not registered and has
                    // 400,000 remaining allows payment. A remainder of 0, a registered entry, or a
                    // final salary of 0 blocks it.
                    if (regModel.WaitingList_FinalSalary > 0 && !regModel.WaitingList_Registered && regModel.WaitingList_Remain > 0)
                    {
                        CanPayment = true;
                    }
                    else
                    {
                        CanPayment = false;
                    }

                    // The footer is shown only when the entry has no payments.
                    FooterIsVisible = lst.Count == 0;

                    // Resetting to null and back to this forces all the plain properties set above
                    // to be re-read by their bindings.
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
                    // login
                    await Navigation.PushAsync(new Login());
                }
                else
                {
                    DependencyService.Get<IMessage>().LongTime("متاسفانه خطایی رخ داده است");
                }
            }
        }




        #endregion

        #region MyEvents


        /// <summary>
        /// Opens the payment page with this entry's id and the "wait" mode string. A later
        /// "RefreshWaitPayment" message from that page triggers the reload subscribed in the
        /// constructor.
        /// </summary>
        private async void Handle_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new CreditPaymentPage(waitID, "wait"));
        }

        #endregion

    }
}

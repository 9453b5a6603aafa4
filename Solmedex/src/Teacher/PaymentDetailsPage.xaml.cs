using Plugin.FirebasePushNotification;
using Solmedex.Helpers;
using Solmedex.Model;
using Solmedex.Model.Views;
using Solmedex.Services;
using Solmedex.Views;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XF.Material.Forms.UI;

namespace Solmedex.Teacher
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaymentDetailsPage : ContentPage
    {
        private bool _firstAppearance = true;
        public PaymentDetailsPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// BindingContext must be a PersonelPayment before the first appearance. If it is not,
        /// reading its ID throws, and the generic error is shown.
        /// </summary>
        protected async override void OnAppearing()
        {
            base.OnAppearing();
            if (_firstAppearance)
            {
                _firstAppearance = false;



                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    await GetPaymentDetails();
                }
                else
                {
                    DependencyService.Get<IMessage>().ShortTime("اینترنت شما قطع است");
                }
            }
        }

        /// <summary>
        /// Loads the detail rows for the bound payment's ID.
        /// </summary>
        private async Task GetPaymentDetails()
        {
            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                var apiTeacher = new ApiTeacher();
                var result =await apiTeacher.SelectPersonelPaymentDetailsAsync(((BindingContext as PersonelPayment).PersonelPayments_ID).ToString(),Settings.AccessToken);
                PaymentDetailListView.ItemsSource = result;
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

       



        /// <summary>
        /// Asks for confirmation first. It sends status "1" with the description "no", and only on
        /// success updates the local model.
        /// </summary>
        private async void Handle_Clicked(object sender, EventArgs e)
        {
            if (await DisplayAlert("اخطار", "آیا مطمئن هستید؟", "بله", "خیر"))
            {
                try
                {
                    DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                    DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                    var apiCustomer = new ApiCustomer();
                    var result = await apiCustomer.ConfirmPaymentAsync(((BindingContext as PersonelPayment).PersonelPayments_ID).ToString(), "1",Settings.AccessToken,"no");
                    DependencyService.Get<ILodingPageService>().HideLoadingPage();
                    if (result.IsSuccessStatusCode)
                    {
                        var payment = BindingContext as PersonelPayment;
                        payment.PersonelPayments_TeacherConfirmed = 1;
                        // Rebinding through null makes the page show the changed confirmation
                        // state.
                        BindingContext = null;
                        BindingContext = payment;

                        await DisplayAlert("پیام", "تایید محاسبه حقوق شما با موفقیت ثبت شد", "تایید");
                        // Tells subscribers to refresh their payment lists, after the alert is
                        // closed.
                        MessagingCenter.Send<PaymentDetailsPage>(this, "RefreshPersPayment");
                    }
                    else
                    {
                        // The error body is a JSON string, so backslashes and the surrounding
                        // quotes are removed.
                        var message = result.Content.ReadAsStringAsync().Result;
                        message = message.Replace(@"\", "").Trim('"');
                        await DisplayAlert("خطا", message, "تایید");
                    }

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

        /////////////////// عدم تایید

        private async void Handle_Clicked_1(object sender, EventArgs e)
        {
            // A null result means the popup was dismissed, so nothing is sent.
            var popUp = new GetDescPopup();
            var result = await popUp.Show();
            if (result == null)
            {
                return;
            }
            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                var apiCustomer = new ApiCustomer();
                // Status "2" sends the description the user entered.
                var res = await apiCustomer.ConfirmPaymentAsync(((BindingContext as PersonelPayment).PersonelPayments_ID).ToString(), "2", Settings.AccessToken, result);
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                if (res.IsSuccessStatusCode)
                {
                    var payment = BindingContext as PersonelPayment;
                    payment.PersonelPayments_TeacherConfirmed = 2;
                    payment.PersonelPayments_Description = result;
                    BindingContext = null;
                    BindingContext = payment;


                    // Sent before the alert here, so subscribers refresh while the alert is still
                    // open.
                    MessagingCenter.Send<PaymentDetailsPage>(this, "RefreshPersPayment");
                    await DisplayAlert("پیام", "عدم تایید محاسبه حقوق شما با موفقیت ثبت شد", "تایید");
                }
                else
                {
                    var message = res.Content.ReadAsStringAsync().Result;
                    message = message.Replace(@"\", "").Trim('"');
                    await DisplayAlert("خطا", message, "تایید");
                }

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
                    DependencyService.Get<IMessage>().LongTime("متاسفانه خطایی رخ داده است" + ex.Message);
                }
            }
        }
    }
}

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
                    var toast_13 = "اینترنت شما قطع است";
                    DependencyService.Get<IMessage>().ShortTime(toast_13);
                }
            }
        }

        private async Task GetPaymentDetails()
        {
            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                var obj = new ApiTeacher();
                var result =await obj.SelectPersonelPaymentDetailsAsync(((BindingContext as PersonelPayment).PersonelPayments_ID).ToString(),Helpers.Settings.AccessToken);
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

       



        private async void Handle_Clicked(object sender, EventArgs e)
        {
            if (await DisplayAlert("اخطار", "آیا مطمئن هستید؟", "بله", "خیر"))
            {
                try
                {
                    DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                    DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                    var obj = new ApiCustomer();
                    var result = await obj.ConfirmPaymentAsync(((BindingContext as PersonelPayment).PersonelPayments_ID).ToString(), "1",Settings.AccessToken,"no");
                    DependencyService.Get<ILodingPageService>().HideLoadingPage();
                    if (result.IsSuccessStatusCode)
                    {
                        var x= BindingContext as PersonelPayment;
                        x.PersonelPayments_TeacherConfirmed = 1;
                        BindingContext = null;
                        BindingContext = x;

                        await DisplayAlert("پیام", "تایید محاسبه حقوق شما با موفقیت ثبت شد", "تایید");
                        MessagingCenter.Send<PaymentDetailsPage>(this, "RefreshPersPayment");
                    }
                    else
                    {
                        var res_be = result.Content.ReadAsStringAsync().Result;
                        res_be = res_be.Replace(@"\", "").Trim('"');
                        await DisplayAlert("خطا", res_be, "تایید");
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
                var obj = new ApiCustomer();
                var res = await obj.ConfirmPaymentAsync(((BindingContext as PersonelPayment).PersonelPayments_ID).ToString(), "2", Settings.AccessToken, result);
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                if (res.IsSuccessStatusCode)
                {
                    var x = BindingContext as PersonelPayment;
                    x.PersonelPayments_TeacherConfirmed = 2;
                    x.PersonelPayments_Description = result;
                    BindingContext = null;
                    BindingContext = x;


                    MessagingCenter.Send<PaymentDetailsPage>(this, "RefreshPersPayment");
                    await DisplayAlert("پیام", "عدم تایید محاسبه حقوق شما با موفقیت ثبت شد", "تایید");
                }
                else
                {
                    var res_be = res.Content.ReadAsStringAsync().Result;
                    res_be = res_be.Replace(@"\", "").Trim('"');
                    await DisplayAlert("خطا", res_be, "تایید");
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

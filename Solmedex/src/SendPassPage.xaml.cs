/*
 * Password-reminder page. The button handler requires a national code and an internet connection,
 * then sends the converted code through ApiUsers.SendPasswordAsync without a token while a loading
 * overlay is shown, and reports the server's reply.
 */
using Solmedex.Helpers;
using Solmedex.Services;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Solmedex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SendPassPage : ContentPage
    {
        public SendPassPage()
        {
            InitializeComponent();
        }

        private async void Button_Clicked(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(EntryNCode.Text))
            {
                DependencyService.Get<IMessage>().ShortTime("کد ملی را وارد نمایید");
                return;
            }
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                DependencyService.Get<IMessage>().ShortTime("اینترنت شما قطع است");
                return;
            }
            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                ApiUsers apiUsers = new ApiUsers();
                var result = await apiUsers.SendPasswordAsync(GlobalFunctions.PersianArabicNumberToEnglish(EntryNCode.Text).Trim());
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                // "1" is success: an alert is shown and the page closes. Any other reply text is
                // shown as the server's message.
                if (result == "1")
                {
                    await DisplayAlert("پیام", "رمز عبور برای شما پیامک شد", "تایید");
                    await Navigation.PopAsync();
                }
                else
                {
                    await DisplayAlert("پیام", result, "تایید");
                }
            }
            catch (Exception)
            {
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                DependencyService.Get<IMessage>().LongTime("متاسفانه خطایی رخ داده است");
            }
        }
    }
}

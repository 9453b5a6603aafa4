/*
 * Page for submitting an idea. The send handler checks that there is text and an internet
 * connection, then posts a Req_Idea for the current company through ApiAdmin.InsertIdeaAsync while
 * a loading overlay is shown. The overlay is hidden on both the reply path and the exception path.
 * A failure whose message mentions 401 pushes the login page.
 */
using Solmedex.Helpers;
using Solmedex.Model.Tables;
using Solmedex.Services;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Solmedex.Requests
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewIdeaPage : ContentPage
    {
        public NewIdeaPage()
        {
            InitializeComponent();
        }

        private async void BtnSend_Clicked(object sender, EventArgs e)
        {
            if (string.IsNullOrWhiteSpace(txtIdea.Text))
            {
                DependencyService.Get<IMessage>().ShortTime("متن پیشنهاد را وارد نمایید");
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
                ApiAdmin apiAdmin = new ApiAdmin();
                // Company_ID is kept as text, and long.Parse throws on a non-numeric value; the
                // catch below turns that into the generic error message.
                var idea = new Req_Idea
                {
                    Idea_Company_Ref = long.Parse(Settings.Company_ID),
                    Idea_Text = txtIdea.Text
                };
                var result = await apiAdmin.InsertIdeaAsync(idea, Settings.AccessToken);
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                // ToText has already removed the JSON quotes, so a reply of "1" means success and
                // closes the page. Any other text is shown as the server's message.
                if (result == "1")
                {
                    await DisplayAlert("پیام", "پیشنهاد شما با موفقیت ارسال شد", "تایید");
                    await Navigation.PopAsync();
                }
                else
                {
                    await DisplayAlert("پیام", result, "تایید");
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
}

/*
 * A page for one free exam, taken from its BindingContext, that registers the student for it after
 * a yes/no confirmation. On success the server returns the new detail ID as a quoted string. A
 * paid exam offers a choice between paying now on CreditPaymentPage and opening FreeExamDtlPage; a
 * free exam shows a notice and then opens FreeExamDtlPage. A failed status shows the server's
 * response text, and an exception shows a short message.
 */
using System;
using System.Threading.Tasks;
using Solmedex.Helpers;
using Solmedex.Model.Views;
using Solmedex.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Solmedex.Student
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FreeExamPage : ContentPage
    {
        public FreeExamPage()
        {
            InitializeComponent();
        }

        private async void Handle_Clicked(object sender, EventArgs e)
        {
            // DisplayAlert returns true for the first button, so only that choice continues.
            bool answer = await DisplayAlert("اخطار", "آیا مطمئن هستید؟", "بله", "خیر");
            if (!answer)
                return;
            try
            {
                // The page relies on its BindingContext being a FreeExams with FreeExam_ID and
                // FreeExam_Price.
                FreeExams examModel = BindingContext as FreeExams;
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                ApiStudent api = new ApiStudent();
                var res = await api.RegisterExamAsync(Settings.Customer_ID, Settings.Branch_ID, examModel.FreeExam_ID.ToString(), "exam", Settings.AccessToken);
                // The loading page is hidden before any dialog so the alerts are not covered.
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                if (res.IsSuccessStatusCode)
                {
                    var retID = res.Content.ReadAsStringAsync().Result;
                    // Strips escape backslashes and outer quotes from the JSON string body, so a
                    // body of "57" (with its quotes) becomes 57.
                    retID = retID.Replace("\\", "").Trim('"');
                    // A price above zero decides whether the payment option is offered.
                    if (examModel.FreeExam_Price > 0)
                    {
                        var answer2 = await DisplayAlert("پیام",
                            " ثبت نام شما بصورت موقت و تایید نشده ثبت شد. جهت تایید خودکار حداقل شهریه را پرداخت نمایید", "پرداخت", "تایید");
                        if (answer2)
                        {
                            await Navigation.PushAsync(new CreditPaymentPage(retID, "exam"));
                            return;

                        }
                        await Navigation.PushAsync(new FreeExamDtlPage(retID));
                        return;
                    }
                    await DisplayAlert("", "ثبت نام آزمون شما بصورت موقت ثبت شد و منتظر تایید می باشد", "تایید");
                    await Navigation.PushAsync(new FreeExamDtlPage(retID));
                    return;
                }
                // On a non-success status the body is cleaned the same way and shown to the user.
                var cont = res.Content.ReadAsStringAsync().Result;
                cont = cont.Replace("\\", "").Trim('"');
                await DisplayAlert("پیام", cont, "تایید");
            }
            catch (Exception ex)
            {
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                DependencyService
                    .Get<IMessage>()
                    .ShortTime("متاسفانه خطایی رخ داده است" + ex.Message);
            }
        }

        private async void Handle_Clicked_1(object sender, EventArgs e)
        {
            // Returns to the previous page.
            await this.Navigation.PopAsync().ConfigureAwait(false);
        }
    }
}

/*
 * Lets a student pay a typed amount in the browser. The button handler checks internet access,
 * parses txtAmount after PersianArabicNumberToEnglish, rejects amounts not above zero, and opens
 * the web payment URL built from kind, id and amount. Leaving the page sends a refresh message
 * chosen by kind.
 */
using System;
using Solmedex.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Solmedex.Student
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreditPaymentPage : ContentPage
    {
        private readonly string id;
        private readonly string kind;

        public CreditPaymentPage(string id, string kind)
        {
            InitializeComponent();
            this.id = id;
            this.kind = kind;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Only a kind of exactly "wait" sends RefreshWaitPayment; every other value, null
            // included, sends RefreshExamPayment.
            MessagingCenter.Send(this, kind == "wait" ? "RefreshWaitPayment" : "RefreshExamPayment");
        }

        private async void Handle_Clicked(object sender, EventArgs e)
        {
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                DependencyService.Get<IMessage>().ShortTime("اینترنت شما قطع است");
                return;
            }
            // A failed parse leaves amount at 0, so empty or non-numeric text is caught by the
            // check below.
            long.TryParse(GlobalFunctions.PersianArabicNumberToEnglish(txtAmount.Text ?? ""), out var amount);
            if (amount <= 0)
            {
                DependencyService.Get<IMessage>().ShortTime("مبلغ پرداخت را وارد نمایید");
                return;
            }
            await Launcher.OpenAsync(Settings.Web_URL + "/SStimul/Payment?kind=" + kind + "&id=" + id + "&amount=" + amount);
        }
    }
}

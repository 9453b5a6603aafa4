/*
 * A page that lists the sessions of one free exam and registers the student in a session chosen by
 * tapping its frame. The exam comes from the _freeExam property, which must be set before the page
 * first appears, since it supplies the session query's ID and the price used after registration.
 * Sessions load once, through ApiBase with no access token. A successful registration returns a
 * detail ID, and the flow after that matches the exam registration flow: a paid exam offers the
 * payment page, otherwise FreeExamDtlPage opens.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Solmedex.Helpers;
using Solmedex.Model.Tables;
using Solmedex.Model.Views;
using Solmedex.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Solmedex.Student
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FreeExamSessionPage : ContentPage
    {
        /// <summary>
        /// Must be assigned before the first OnAppearing; GetExamSessions and Handle_Clicked both
        /// read it.
        /// </summary>
        public FreeExams _freeExam { get; set; }
        /// <summary>
        /// True only when the session query returned no rows.
        /// </summary>
        public bool FooterIsVisible { get; private set; }
        private bool _firstAppearance = true;
        public FreeExamSessionPage()
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (_firstAppearance)
            {
                _firstAppearance = false;
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    await GetExamSessions();
                }
                else
                {
                    var msg = "اینترنت شما قطع است";
                    DependencyService.Get<IMessage>().ShortTime(msg);
                }
            }
        }

        private async Task GetExamSessions()
        {
            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                // Sessions are fetched through ApiBase with only the exam ID and no access token.
                ApiBase api = new ApiBase();
                var sessions = await api.SelectAllFreeExamSessionAsync(
                    _freeExam.FreeExam_ID.ToString());
                SessionListView.ItemsSource = sessions;
                FooterIsVisible = (sessions.Count == 0);
                // Clearing and restoring BindingContext makes bindings pick up FooterIsVisible and
                // _freeExam.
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
                        .LongTime("متاسفانه خطایی رخ داده است" + ex.Message);
            }
        }

        private async void Handle_Clicked(object sender, EventArgs e)
        {
            // Each session row is a Frame whose BindingContext is its Edu_FreeExamSession; the
            // handler depends on that template layout.
            Edu_FreeExamSession selectedSession = (sender as Frame).BindingContext as Edu_FreeExamSession;
            // Sessions that cannot be selected skip registration, and their Status is shown
            // instead.
            if (selectedSession.CanSelect)
            {
                bool answer = await DisplayAlert("اخطار", "آیا مایل به ثبت نام در این جلسه آزمون هستید؟", "بله", "خیر");
                if (!answer)
                    return;
                try
                {
                    DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                    DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                    ApiStudent api = new ApiStudent();
                    // The session's own ID is sent with type "session", unlike exam registration,
                    // which sends the exam ID with "exam".
                    var res = await api.RegisterExamAsync(Settings.Customer_ID, Settings.Branch_ID, selectedSession.FreeExamSession_ID.ToString(), "session", Settings.AccessToken);
                    DependencyService.Get<ILodingPageService>().HideLoadingPage();
                    if (res.IsSuccessStatusCode)
                    {
                        var retID = res.Content.ReadAsStringAsync().Result;
                        // The returned ID arrives as a quoted JSON string; removing backslashes
                        // and outer quotes leaves the bare ID.
                        retID = retID.Replace("\\", "").Trim('"');
                        // The price comes from the exam, not the session, so every session of a
                        // paid exam gets the payment prompt.
                        if (_freeExam.FreeExam_Price > 0)
                        {
                            var answer2 = await DisplayAlert("پیام",
                                " ثبت نام شما بصورت موقت و تایید نشده ثبت شد. جهت تایید خودکار حداقل شهریه را پرداخت نمایید", "پرداخت", "تایید");
                            if (answer2)
                            {
                                // The payment page gets the new detail ID with type "exam", even
                                // though the registration was made for a session.
                                await Navigation.PushAsync(new CreditPaymentPage(retID, "exam"));
                                return;

                            }

                            await Navigation.PushAsync(new FreeExamDtlPage(retID));
                            return;
                        }
                        await DisplayAlert("پیام", "ثبت نام آزمون شما بصورت موقت ثبت شد و منتظر تایید می باشد", "تایید");
                        await Navigation.PushAsync(new FreeExamDtlPage(retID));
                        return;
                    }

                    // On a failed status, the server's text is cleaned of escapes and quotes and
                    // then shown.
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
            else
            {
                DependencyService
                    .Get<IMessage>()
                    .ShortTime("این جلسه قابل انتخاب نمی باشد. وضعیت: " + selectedSession.Status);
            }
        }
    }
}

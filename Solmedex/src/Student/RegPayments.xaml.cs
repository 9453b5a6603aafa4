/*
 * Shows the payments of one registration. On its first appearance, given internet access, the page
 * asks ApiStudent for the payments of regId using the stored access token, binds them to
 * PaymentsListView, and resets BindingContext so the unnotified FooterIsVisible, true when the
 * list is empty, reaches its bindings. Without internet it only shows a short toast. A failure
 * hides the loading overlay, then pushes Login if the message contains 401 or shows a generic
 * error toast.
 */
using System;
using System.Threading.Tasks;
using Solmedex.Helpers;
using Solmedex.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Solmedex.Student
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegPayments : ContentPage
    {
        private readonly string regId;
        /// <summary>
        /// Guards the load so it runs once per page instance, even though OnAppearing fires again
        /// after every page pushed over this one is popped.
        /// </summary>
        private bool _firstAppearance = true;
        public bool FooterIsVisible { get; private set; }

        public RegPayments(string regId)
        {
            InitializeComponent();
            this.regId = regId;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (_firstAppearance)
            {
                _firstAppearance = false;
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    await GetData();
                }
                else
                {
                    DependencyService.Get<IMessage>().ShortTime("اینترنت شما قطع است");
                }
            }
        }

        private async Task GetData()
        {
            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                var lst = await new ApiStudent().SelectRegPaymentsAsync(regId, Settings.AccessToken);
                PaymentsListView.ItemsSource = lst;
                FooterIsVisible = lst.Count == 0;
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
                {
                    DependencyService.Get<IMessage>().LongTime("متاسفانه خطایی رخ داده است");
                }
            }
        }
    }
}

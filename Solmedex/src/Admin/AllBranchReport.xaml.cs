/*
 * Loads a company-wide report once, the first time the page appears, and binds the whole result as
 * the page's BindingContext. OnAppearing checks connectivity and then calls GetReport. GetReport
 * wraps the API call between showing and hiding the shared loading page. If the call fails and the
 * exception message contains 401, it opens Login; any other failure shows a long error message.
 */
using Solmedex.Helpers;
using Solmedex.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Solmedex.Admin
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AllBranchReport : ContentPage
    {
        /// <summary>
        /// Keeps the report from reloading when the page reappears, for example after a pushed page
        /// is popped. It is cleared before the network check, so a first visit made offline is
        /// never retried.
        /// </summary>
        private bool _firstAppearance = true;

        public AllBranchReport()
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (_firstAppearance)
            {
                _firstAppearance = false;
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    DependencyService.Get<IMessage>().ShortTime("اینترنت شما قطع است");
                    return;
                }
                await GetReport();
            }
        }

        private async Task GetReport()
        {
            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                ApiAdmin apiAdmin = new ApiAdmin();
                // The company id and access token both come from Settings. The returned report
                // object is used directly as the XAML binding source.
                BindingContext = await apiAdmin.SelectCompanyReportAsync(Settings.Company_ID, Settings.AccessToken);
                lblMoneyUnit.Text = Settings.MoneyUnitText;
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
            }
            catch (Exception ex)
            {
                // Hidden here as well, because an exception skips the HideLoadingPage call at the
                // end of the try block.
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

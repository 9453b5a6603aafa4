using Newtonsoft.Json;
using Plugin.Badge.Abstractions;
using Solmedex.Helpers;
using Solmedex.Messaging;
using Solmedex.Requests;
using Solmedex.Services;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XF.Material.Forms.UI;

namespace Solmedex.Admin
{
    public partial class AdminMDPageDetail : ContentPage
    {
        private bool _firstAppearance = true;

        /// <summary>
        /// onToggleRequest opens or closes the flyout of the page that hosts this dashboard.
        /// </summary>
        public AdminMDPageDetail(Action onToggleRequest)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) => { onToggleRequest.Invoke(); };
            btnMenu.GestureRecognizers.Add(tap);

            var tapMessage = new TapGestureRecognizer();
            tapMessage.Tapped += async (s, e) =>
            {
                // Pushes onto the Detail of the application's main page, not this page's own
                // Navigation; if the main page is not a MasterDetailPage, the tap does nothing.
                if (!(Application.Current.MainPage is MasterDetailPage masterDetail))
                {
                    return;
                }
                await masterDetail.Detail.Navigation.PushAsync(new MessaginPageTab());
            };
            btnMessage.GestureRecognizers.Add(tapMessage);
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            if (_firstAppearance)
            {
                // The flag is cleared before the connectivity check, so an offline first
                // appearance is not retried on later appearances.
                _firstAppearance = false;

                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    DependencyService.Get<IMessage>().ShortTime("اینترنت شما قطع است");
                    return;
                }
                else
                {
                    await GetCompanyInfo();
                }

            }
        }

        private async System.Threading.Tasks.Task GetCompanyInfo()
        {
            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();

                ApiBase apiBase = new ApiBase();
                // The unread count is requested for the default company returned here, not for
                // Settings.Company_ID.
                var company = await apiBase.SelectDefaultCompanyAsync();

                ApiUsers apiUsers = new ApiUsers();
                var unread = await apiUsers.SelectUserMessagesCountAsync(Settings.User_ID, "1", company.Company_ID.ToString(),"0", "0", Settings.AccessToken);

                msgBadge.BadgeText = unread.ToString();
                lblCompanyName.Text = company.Company_Name;

                // There is no finally, so both the success path and the catch hide the loading
                // page.
                DependencyService.Get<ILodingPageService>().HideLoadingPage();

            }
            catch
            {
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                DependencyService.Get<IMessage>().LongTime("متاسفانه خطایی رخ داده است");
            }
        }

        /// <summary>
        /// Shared handler for several cards; it picks the target page by comparing the sender with
        /// each named card, and an unmatched sender pushes nothing.
        /// </summary>
        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            if (!(Application.Current.MainPage is MasterDetailPage masterDetail))
            {
                return;
            }

            if ((sender as MaterialCard) == btnAllBranch)
            {
                await masterDetail.Detail.Navigation.PushAsync(new AllBranchReport());

            }
            if ((sender as MaterialCard) == btnOneBranch)
            {
                await masterDetail.Detail.Navigation.PushAsync(new BranchListPage());
            }
            
            if ((sender as MaterialCard) == btnRequest)
            {
                await masterDetail.Detail.Navigation.PushAsync(new RequestListPage());
            }

            if ((sender as MaterialCard) == btnSuggestion)
            {
                await masterDetail.Detail.Navigation.PushAsync(new NewIdeaPage());
            }

            if ((sender as MaterialCard) == btnEnExReport)
            {
                await masterDetail.Detail.Navigation.PushAsync(new AttendReportPage());
            }

        }
    }
}

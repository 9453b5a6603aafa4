/*
 * Lists all waiting-list entries for the signed-in customer and branch, loaded once on the first
 * appearance when online. GetData binds the result straight to WaitingListView and shows the
 * empty-list footer when there are no entries. Tapping a row's frame reads the entry id from the
 * label named "lblWaitingID" inside it and opens the WaitinglistInfo container for that id.
 */
using System;
using System.Linq;
using Solmedex.Helpers;
using Solmedex.Model.Views;
using Solmedex.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace Solmedex.Student
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WaitingListPage : ContentPage
    {
        #region Property

        /// <summary>
        /// True only when the loaded list has no entries. It is refreshed through the
        /// BindingContext reset in GetData.
        /// </summary>
        public bool FooterIsVisible { get; private set; }

        #endregion

        #region Private

        private bool _firstAppearance = true;

        #endregion

        #region Constructor
        public WaitingListPage()
        {
            InitializeComponent();
        }


        #endregion

        #region MyEvents

        protected async override void OnAppearing()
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
                    string txt = "اینترنت شما قطع است";
                    DependencyService.Get<IMessage>().ShortTime(txt);
                }
            }
        }

        #endregion

        #region MyMethod

        /// <summary>
        /// Fetches the entries with the stored customer, branch and token, binds them, and handles
        /// errors the same way as the other student pages: a "401" opens login, and anything else
        /// shows a toast.
        /// </summary>
        private async System.Threading.Tasks.Task GetData()
        {
            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();

                ApiStudent api = new ApiStudent();

                var _lst = await api.SelectAllWaitingListAsync(Settings.Customer_ID, Settings.Branch_ID, Settings.AccessToken);

                WaitingListView.ItemsSource = _lst;

                FooterIsVisible = _lst.Count == 0;

                // Reassigning the context makes the footer binding re-read FooterIsVisible, which
                // has no change notification.
                BindingContext = null;
                BindingContext = this;

                DependencyService.Get<ILodingPageService>().HideLoadingPage();
            }
            catch (Exception ex)
            {
                DependencyService.Get<ILodingPageService>().HideLoadingPage();

                if (ex.Message.Contains("401"))
                {
                    // login
                    await Navigation.PushAsync(new Login());
                }
                else
                {
                    DependencyService.Get<IMessage>().LongTime("متاسفانه خطایی رخ داده است");
                }
            }
        }

        #endregion

        /// <summary>
        /// The sender is the row's Frame. The id comes from the text of a named label in the row
        /// template, not from the bound item.
        /// </summary>
        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            var frame = sender as Frame;

            string waitID = ((Label)frame.FindByName("lblWaitingID")).Text;

            await Navigation.PushAsync(new WaitinglistInfo(waitID));
        }
    }
}

/*
 * Shows the sessions of one class to a student. Only on the first appearance, the page either
 * reveals lblNotOk when regOk is false or, given internet access, fetches the sessions of classId
 * through ApiStudent with the stored access token and puts them in SessionListView. A failed fetch
 * hides the loading overlay, then pushes Login when the exception message contains 401 and shows a
 * generic error toast otherwise.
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
    public partial class ClassSessionPage : ContentPage
    {
        private readonly string classId;
        private readonly bool regOk;
        /// <summary>
        /// Cleared on the first OnAppearing, so coming back to this page from a pushed page such as
        /// Login neither reloads nor re-checks regOk.
        /// </summary>
        private bool _firstAppearance = true;
        public bool FooterIsVisible { get; private set; }

        public ClassSessionPage(string classId, bool regOk)
        {
            InitializeComponent();
            this.classId = classId;
            this.regOk = regOk;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (_firstAppearance)
            {
                _firstAppearance = false;
                if (!regOk)
                {
                    lblNotOk.IsVisible = true;
                    return;
                }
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
                var lst = await new ApiStudent().SelectClassSessionsAsync(classId, Settings.AccessToken);
                SessionListView.ItemsSource = lst;
                // FooterIsVisible raises no change notification, so clearing and then resetting
                // BindingContext is what makes bindings to it read the new value, true for an
                // empty list.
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

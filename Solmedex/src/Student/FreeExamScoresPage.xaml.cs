/*
 * A page that shows the scores and the pass status of one free exam detail record, loaded once on
 * first appearance. It fetches the detail record first because the score query needs both its
 * FreeExam reference and its own ID. It then fetches the pass condition and maps it to an icon, a
 * color and a text through GlobalFunctions. All results reach the view through properties, which
 * are re-read by resetting BindingContext.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Solmedex.Helpers;
using Solmedex.Model.Tables;
using Solmedex.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Solmedex.Student
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FreeExamScoresPage : ContentPage
    {
        /// <summary>
        /// ChartIsVisible and ListIsEmpty are always opposites, both set from the score count.
        /// </summary>
        public bool ChartIsVisible { get; private set; }
        public bool ListIsEmpty { get; private set; }
        public string StatusIcon { get; private set; }
        public string StatusText { get; private set; }
        public string StatusColor { get; private set; }
        public string FID { get; set; }
        private bool _firstAppearance = true;
        public FreeExamScoresPage(string feID)
        {
            InitializeComponent();
            FID = feID;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (_firstAppearance)
            {
                _firstAppearance = false;
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    await GetScores();
                }
                else
                {
                    var msg = "اینترنت شما قطع است";
                    DependencyService.Get<IMessage>().ShortTime(msg);
                }
            }
        }

        private async Task GetScores()
        {
            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();

                ApiStudent api = new ApiStudent();

                // FID is the detail ID given to the constructor; the same value keys the condition
                // query below.
                var exam = await api.SelectFreeExamDetailsAsync(FID, Settings.AccessToken);

                var details = await api.SelectFreeExamScoresAsync(exam.FreeExamDtl_FreeExam_Ref.ToString(),
                    exam.FreeExamDtl_ID.ToString(), Settings.AccessToken);
                ScoresListView.ItemsSource = details;
                // A non-empty score list shows the chart; an empty one shows the empty-list view
                // instead.
                ChartIsVisible = details.Count != 0;
                ListIsEmpty = !ChartIsVisible;



                var status = await api.SelectFreeExamConditionAsync(FID, Settings.AccessToken);
                // The three GlobalFunctions calls turn one status value into the icon, color and
                // text shown together.
                StatusIcon = GlobalFunctions.GetPassStatusFaIcon(status);
                StatusColor = GlobalFunctions.GetPassStatusColor(status);
                StatusText = GlobalFunctions.GetPassStatusText(status);
                BindingContext = null;
                BindingContext = this;
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
            }
            catch (Exception e)
            {
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                // A 401 sends the user to Login; other failures show a fixed message without the
                // exception text.
                if (e.Message.Contains("401"))
                {
                    await Navigation.PushAsync(new Login());
                }
                else
                    DependencyService
                        .Get<IMessage>()
                        .LongTime("متاسفانه خطایی رخ داده است");
            }
        }
    }
}

/*
 * A popup that asks for a required description and returns it through the task from Show, or null
 * when it is closed. Payment_ID is only stored here, for the caller to read.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Forms.Xaml;

namespace Solmedex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GetDescPopup : PopupPage
    {
        #region Private
        /// <summary>
        /// Holds the confirmed text that is passed to the TaskCompletionSource.
        /// </summary>
        private string ResultString;
        private TaskCompletionSource<string> _tcs;

        #endregion
        #region Public
        /// <summary>
        /// Fixed at construction by the ID overload. The parameterless constructor leaves it 0.
        /// </summary>
        public long Payment_ID { get; private set; }
        public GetDescPopup()
        {
            InitializeComponent();



        }
        public GetDescPopup(long ID)
        {
            InitializeComponent();
            this.Payment_ID = ID;


        }
        #endregion

        #region Methodes Private
        /// <summary>
        /// Rejects a null or empty description but accepts whitespace. After the yes/no
        /// confirmation it closes the popup and completes the task with the text.
        /// </summary>
        private async void Button_Clicked(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(entDesc.Text))
            {
                await DisplayAlert("خطا", "علت عدم تایید را وارد نمایید", "تایید");
                return;
            }
            if (!await DisplayAlert("اخطار", "آیا مطمئن هستید؟", "بله", "خیر"))
            {
                return;
            }
            ResultString = entDesc.Text;
            await PopupNavigation.Instance.PopAsync(true);
            _tcs?.SetResult(ResultString);
        }
        #endregion

        #region Methodes Public
        /// <summary>
        /// A fresh TaskCompletionSource is created on each call. The caller resumes only after
        /// Button_Clicked sets the text or Button_Clicked_1 sets null.
        /// </summary>
        public async Task<string> Show()
        {
            //showing the popup
            _tcs = new TaskCompletionSource<string>();
            await PopupNavigation.Instance.PushAsync(this, true);
            return await _tcs.Task;
        }

        #endregion

        /// <summary>
        /// Closes and completes with null. TrySetResult avoids an exception when the task already
        /// has a result.
        /// </summary>
        private async void Button_Clicked_1(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync(true);
            _tcs?.TrySetResult(null);
        }
    }
}

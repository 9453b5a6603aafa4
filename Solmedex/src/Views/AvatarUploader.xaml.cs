/*
 * Shows a popup where the user picks a gallery photo or takes one with the front camera, previews
 * it, and uploads it as the customer's avatar. Show pushes the popup and returns a task that
 * completes with the uploaded file name, or with null on cancel. The chosen file stays in
 * _mediafile until it is replaced. A successful upload also sends the "RefreshAvatar" message
 * before the popup closes.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Rg.Plugins.Popup.Pages;
using Plugin.Media.Abstractions;
using Plugin.Media;

namespace Solmedex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AvatarUploader : PopupPage
    {
        /// <summary>
        /// Completes the task returned by Show: with the file name on upload, with null on cancel.
        /// It is null if the popup was pushed without Show, hence the null-conditional calls.
        /// </summary>
        TaskCompletionSource<string> _tcs;
        /// <summary>
        /// The photo picked or captured last; the old one is disposed before each replacement, so
        /// only one file is held.
        /// </summary>
        MediaFile _mediafile;
        public AvatarUploader()
        {
            InitializeComponent();
        }
        private async void Handle_Clicked(object sender, EventArgs e)
        {
            await CrossMedia.Current.Initialize();
            if (!Plugin.Media.CrossMedia.Current.IsPickPhotoSupported)
            {
                await DisplayAlert("خطا", "انتخاب عکس در دسترس نمی باشد", "تایید");
                return;
            }
            _mediafile?.Dispose();
            _mediafile = await CrossMedia.Current.PickPhotoAsync();
            if (_mediafile == null)
            {
                return;
            }
            // The stream factory reads _mediafile when the image loads, so it opens the file held
            // at that moment.
            imgPreview.Source = ImageSource.FromStream(() => { return _mediafile.GetStream(); });
        }
        private async void Handle_Clicked_1(object sender, EventArgs e)
        {
            await CrossMedia.Current.Initialize();
            if (!Plugin.Media.CrossMedia.Current.IsCameraAvailable || !Plugin.Media.CrossMedia.Current.IsTakePhotoSupported)
            {
                await DisplayAlert("خطا", "دوربین در دسترس نمی باشد", "تایید");
                return;
            }
            // Front camera, photo saved to the album, cropping allowed; with
            // PhotoSize.MaxWidthHeight the longer side is capped at 2000 pixels, at compression
            // quality 80.
            var file = await Plugin.Media.CrossMedia.Current.TakePhotoAsync(new Plugin.Media.Abstractions.StoreCameraMediaOptions
            {
                Directory = "files",
                SaveToAlbum = true,
                CompressionQuality = 80,
                CustomPhotoSize = 90,
                PhotoSize = PhotoSize.MaxWidthHeight,
                MaxWidthHeight = 2000,
                DefaultCamera = CameraDevice.Front,
                AllowCropping = true,
            });

            _mediafile?.Dispose();
            _mediafile = file;
            if (_mediafile == null)
            {
                return;
            }
            imgPreview.Source = ImageSource.FromStream(() => { return _mediafile.GetStream(); });
        }

        /// <summary>
        /// Uploads the image, then links the returned file name to Customer_ID. A result of "1"
        /// means success; any other text is shown to the user as the message. An empty file name
        /// from the upload only hides the overlay and leaves the popup open.
        /// </summary>
        private async void Button_Clicked(object sender, EventArgs e)
        {
            if (_mediafile == null)
            {
                await DisplayAlert("خطا", "تصویری انتخاب نشده است", "تایید");
                return;
            }
            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                Services.ApiBase apiBase = new Services.ApiBase();
                var fileName = await apiBase.UploadImage(_mediafile, Helpers.Settings.AccessToken);
                if (!string.IsNullOrEmpty(fileName))
                {
                    Services.ApiCustomer apiCustomer = new Services.ApiCustomer();
                    var result = await apiCustomer.UpdateCustomerPicAsync(Helpers.Settings.Customer_ID, fileName, Helpers.Settings.AccessToken);
                    DependencyService.Get<ILodingPageService>().HideLoadingPage();
                    if (result == "1")
                    {
                        DependencyService.Get<ILodingPageService>().HideLoadingPage();
                        await DisplayAlert("پیام", "فایل با موفقیت ثبت شد", "تایید");
                        _tcs?.SetResult(fileName);
                        Xamarin.Forms.MessagingCenter.Send<AvatarUploader>(this, "RefreshAvatar");
                        await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
                    }
                    else
                    {
                        DependencyService.Get<ILodingPageService>().HideLoadingPage();
                        await DisplayAlert("پیام", result, "تایید");
                        return;
                    }
                }
                else
                {
                    DependencyService.Get<ILodingPageService>().HideLoadingPage();
                }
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
                    // Unlike the other handlers, this toast appends the exception message.
                    DependencyService.Get<IMessage>().LongTime("متاسفانه خطایی رخ داده است" + ex.Message);
                }
            }
        }
        /// <summary>
        /// Cancel: closes the popup and completes Show with null; TrySetResult leaves an already
        /// completed task as it is.
        /// </summary>
        private async void Button_Clicked_1(object sender, EventArgs e)
        {
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
            _tcs?.TrySetResult(null);
        }
        /// <summary>
        /// Waits until the popup is finished with, not just shown: PushAsync returns once the popup
        /// is displayed, then the method waits on _tcs.
        /// </summary>
        public async Task<string> Show()
        {
            _tcs = new TaskCompletionSource<string>();
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(this, true);
            return await _tcs.Task;
        }
    }
}

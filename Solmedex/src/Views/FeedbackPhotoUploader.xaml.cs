/*
 * A popup that lets the user choose a gallery photo or take one with the camera, previews it, and
 * submits it as homework feedback. On submit it uploads the image first. It then inserts a
 * feedback record that carries the returned file path, HwStudent_ID, the teacher reference from
 * settings and the typed description. Callers should open it through Show, which creates the
 * TaskCompletionSource that a successful save completes with true and the close button completes
 * with false.
 */
using Plugin.Media;
using Plugin.Media.Abstractions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Solmedex.Helpers;
using Solmedex.Model.Tables;
using Solmedex.Services;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Solmedex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FeedbackPhotoUploader : PopupPage
    {
        #region Private
        /// <summary>
        /// Created by Show. When the page is pushed some other way it stays null, and the `?.`
        /// calls in the handlers skip it.
        /// </summary>
        private TaskCompletionSource<bool> _tcs;
        /// <summary>
        /// The photo currently chosen, shared by both capture handlers and the submit handler. Each
        /// new pick or capture disposes the previous file before replacing it.
        /// </summary>
        private MediaFile _mediafile;

        #endregion

        #region Public
        /// <summary>
        /// The homework-student record the feedback belongs to. Set it before the user submits,
        /// because Button_Clicked copies it into HomeWorkFeedback_HomeWorkStudent_Ref.
        /// </summary>
        public long HwStudent_ID { get; set; }

        public FeedbackPhotoUploader()
        {
            InitializeComponent();
        }
        

        #endregion
        #region Methodes
        /// <summary>
        /// Gallery picker. Initialize must run before the support flag is read.
        /// </summary>
        private async void Handle_Clicked(object sender, EventArgs e)
        {
            await CrossMedia.Current.Initialize();
            if (!CrossMedia.Current.IsPickPhotoSupported)
            {
                await DisplayAlert("خطا", "انتخاب عکس در دسترس نمی باشد", "تایید");
                return;
            }

            // If the user cancels the picker, PickPhotoAsync returns null, so the field ends up
            // null. Submit then shows the no-image alert instead of sending the old photo.
            _mediafile?.Dispose();
            _mediafile = await CrossMedia.Current.PickPhotoAsync();

            if (_mediafile == null)
            {
                return;
            }

            // The stream factory reads _mediafile when the image actually loads, not when this
            // line runs.
            this.imgPreview.Source = ImageSource.FromStream(() =>
            {
                return _mediafile.GetStream();
            });


        }

        /// <summary>
        /// Camera capture, following the same flow as Handle_Clicked. Both camera availability and
        /// capture support must be true.
        /// </summary>
        private async void Handle_Clicked_1(object sender, EventArgs e)
        {
            await CrossMedia.Current.Initialize();

            if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
            {

                await DisplayAlert("خطا", "دوربین در دسترس نمی باشد", "تایید");
                return;
            }

            _mediafile?.Dispose();
            // The photo is stored under the "files" directory and also saved to the album, at JPEG
            // quality 80. With PhotoSize.MaxWidthHeight it is scaled so its larger side is at most
            // 2000 pixels. It opens on the front camera and allows cropping.
            _mediafile = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
            {
                Directory = "files",
                SaveToAlbum = true,
                CompressionQuality = 80,
                CustomPhotoSize = 90,
                PhotoSize = PhotoSize.MaxWidthHeight,
                MaxWidthHeight = 2000,
                DefaultCamera = CameraDevice.Front,
                AllowCropping = true
            });

            if (_mediafile == null)
            {
                return;
            }

            this.imgPreview.Source = ImageSource.FromStream(() =>
            {
                return _mediafile.GetStream();
            });


        }
        /// <summary>
        /// Two-step submit. The image upload must return a non-empty path before the feedback
        /// record is inserted, and an empty path counts as a failed upload.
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
                // The loading overlay is shown before any network call. The insert branch, the
                // failed-upload branch and the catch each hide it again.
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                ApiBase apibase = new ApiBase();
                var imagepath = await apibase.UploadImage(_mediafile, Settings.AccessToken);
                if (!string.IsNullOrEmpty(imagepath))
                {
                    ApiTeacher apiteacher = new ApiTeacher();
                    Edu_HomeWorkFeedback homework = new Edu_HomeWorkFeedback();
                    homework.HomeWorkFeedback_HomeWorkStudent_Ref = HwStudent_ID;
                    homework.HomeWorkFeedback_Date = DateTime.Now;
                    homework.HomeWorkFeedback_FilePath = imagepath;
                    // Customer_ID is parsed as the teacher reference. A non-numeric value throws
                    // here and ends up in the catch block.
                    homework.HomeWorkFeedback_Teacher_Ref = long.Parse(Settings.Customer_ID);
                    homework.HomeWorkFeedback_Desc = entDesc.Text;
                    HttpResponseMessage res = await apiteacher.InsertHomeworkFeedbackAsync(homework, Settings.AccessToken);
                    DependencyService.Get<ILodingPageService>().HideLoadingPage();
                    if (res.IsSuccessStatusCode)
                    {
                        await DisplayAlert("پیام", "بازخورد با موفقیت ثبت شد", "تایید");
                        // Only a successful insert completes the task with true and closes the
                        // popup. On a server error the popup stays open so the user can retry.
                        _tcs?.SetResult(true);
                        await PopupNavigation.Instance.PopAsync();
                    }
                    else
                    {
                        string serresult = res.Content.ReadAsStringAsync().Result;
                        // Cleans the server's error body by removing backslashes and trimming
                        // surrounding quotes. For example, "Bad request" wrapped in quotes is
                        // shown as Bad request.
                        serresult = serresult.Replace(@"\", "").Trim(new Char[] { '"' });
                        await DisplayAlert("پیام", serresult, "تایید");

                    }

                }
                else
                {
                    DependencyService.Get<ILodingPageService>().HideLoadingPage();
                    await DisplayAlert("پیام", "متاسفانه فایل ارسال نشد", "تایید");
                }
            }
            catch (Exception ex)
            {
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                // A 401 is detected from the exception text and sends the user to the Login page.
                // Any other error is shown as a long toast with the exception message appended.
                if (ex.Message.Contains("401"))
                {
                    await Navigation.PushAsync(new Login());

                }
                else
                {
                    DependencyService.Get<IMessage>().LongTime("متاسفانه خطایی رخ داده است" + ex.Message);
                }


            }
        }
        private async void Button_Clicked_1(object sender, EventArgs e)
        {
            // Closes first, then completes with false. TrySetResult does not throw if the task
            // already has a result.
            await PopupNavigation.Instance.PopAsync();
            _tcs?.TrySetResult(false);
        }
        /// <summary>
        /// Pushes this page onto the popup stack and does not return until submit or close sets the
        /// result.
        /// </summary>
        public async Task<bool> Show()
        {
            //showing the popup
            _tcs = new TaskCompletionSource<bool>();
            await PopupNavigation.Instance.PushAsync(this);
            return await _tcs.Task;
        }

        #endregion
    }
}

/*
 * A popup for attaching a photo to a student's homework submission. The user picks or takes a
 * photo, which is held in _mediafile. The send handler uploads it with ApiBase.UploadImage, then
 * saves the returned URL through ApiStudent.SaveHomeworkStudentFileAsync, linked to HwStudent_ID
 * and stamped with the current time. Show returns a task that gives true only after a successful
 * save, and false when the popup is closed without one.
 */
#pragma warning disable 1591

namespace Solmedex.Views {
    using System;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    
    [global::Xamarin.Forms.Xaml.XamlFilePathAttribute("Views\\HomeworkPhotoUploader.xaml")]
    public partial class HomeworkPhotoUploader : global::Rg.Plugins.Popup.Pages.PopupPage {
        
        /// <summary>
        /// Set by Show. It becomes true after a save, and OnDisappearing completes it with false
        /// otherwise. It is null when the popup was pushed without Show, hence the null-conditional
        /// calls.
        /// </summary>
        System.Threading.Tasks.TaskCompletionSource<bool> _tcs;

        /// <summary>
        /// The photo to upload. It is disposed whenever a new pick or capture starts and becomes
        /// null when the user cancels.
        /// </summary>
        Plugin.Media.Abstractions.MediaFile _mediafile = null;

        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private global::XF.Material.Forms.UI.MaterialButton btnPick;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private global::XF.Material.Forms.UI.MaterialButton btnTake;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private global::Xamarin.Forms.Image imgPreview;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private global::Xamarin.Forms.Label lblMsg;

        /// <summary>
        /// The homework submission that the saved file belongs to; assign it before showing the
        /// popup.
        /// </summary>
        public long HwStudent_ID { get; set; }

        public HomeworkPhotoUploader()
		{
			InitializeComponent ();
                                
        }

        async void Handle_Clicked(object sender, System.EventArgs e)
        {

            await Plugin.Media.CrossMedia.Current.Initialize();
            if (!Plugin.Media.CrossMedia.Current.IsPickPhotoSupported)
            {
                await DisplayAlert("خطا", "انتخاب عکس در دسترس نمی باشد", "تایید");
                return;
            }

             _mediafile?.Dispose();
             // Returns null when the user cancels, leaving nothing to send.
             _mediafile = await Plugin.Media.CrossMedia.Current.PickPhotoAsync();
          
            if (_mediafile == null)
                return;

            imgPreview.Source = ImageSource.FromStream(() => _mediafile.GetStream());
        }

       async void Handle_Clicked_1(object sender, System.EventArgs e)
        {
            await Plugin.Media.CrossMedia.Current.Initialize();
            if (!Plugin.Media.CrossMedia.Current.IsCameraAvailable || !Plugin.Media.CrossMedia.Current.IsTakePhotoSupported)
            {
                await DisplayAlert("خطا", "دوربین در دسترس نمی باشد", "تایید");
                return;
            }

           _mediafile?.Dispose();
           // The longer side is capped at 2000 pixels with quality 80, so for example a 3000x4000
           // photo becomes 1500x2000. The front camera is the default, cropping is offered, and a
           // copy is also kept in the album.
           _mediafile = await Plugin.Media.CrossMedia.Current.TakePhotoAsync(new Plugin.Media.Abstractions.StoreCameraMediaOptions
            {
                Directory = "files",
                SaveToAlbum = true,
                CompressionQuality = 80,
                CustomPhotoSize = 90,
                PhotoSize = Plugin.Media.Abstractions.PhotoSize.MaxWidthHeight,
                MaxWidthHeight = 2000,
                DefaultCamera = Plugin.Media.Abstractions.CameraDevice.Front,
                AllowCropping = true
               
            });

            if (_mediafile == null)
                return;

            imgPreview.Source = ImageSource.FromStream(() => _mediafile.GetStream());
        }

        async void Button_Clicked(object sender, System.EventArgs e)
        {
           
            // Checked before the loading page is shown, so an early return has no overlay to
            // remove.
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
                string fileUrl = await apiBase.UploadImage(_mediafile, Helpers.Settings.AccessToken);


                // The file record is written only when the upload returned a non-empty URL.
                if (!string.IsNullOrEmpty(fileUrl))
                {

                    Services.ApiStudent apiStudent = new Services.ApiStudent();
                    Model.Tables.Edu_HomeWorkStudentFile newhwFile = new Model.Tables.Edu_HomeWorkStudentFile();
                    newhwFile.HomeWorkStudentFile_HomeWorkStudent_Ref = HwStudent_ID;
                    // Uses the device clock at send time, not the time the photo was taken.
                    newhwFile.HomeWorkStudentFile_Date = DateTime.Now;
                    newhwFile.HomeWorkStudentFile_Path = fileUrl;

                    var response = await apiStudent.SaveHomeworkStudentFileAsync(  newhwFile, Helpers.Settings.AccessToken);
                    // The loading page is hidden on both the success and failure branches before
                    // any dialog appears.
                    DependencyService.Get<ILodingPageService>().HideLoadingPage();
                    if (response.IsSuccessStatusCode)
                    {
                                                await DisplayAlert("پیام", "فایل با موفقیت ثبت شد", "تایید");
                        // Must run before PopAsync, because the pop raises OnDisappearing. Its
                        // TrySetResult(false) is a no-op once true is set, whereas the reverse
                        // order would make SetResult throw.
                        _tcs?.SetResult(true);
                        await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();

                    }
                    else
                    {
                        var result = response.Content.ReadAsStringAsync().Result;
                        // Removes backslashes and outer double quotes from the error body, so a
                        // body such as "\"Not allowed\"" is shown as Not allowed.
                        result = result.Replace("\\", "").Trim('"');
                        await DisplayAlert("پیام", result, "تایید");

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
                // Also hidden here, because an exception from either API call skips the hides
                // inside the try block.
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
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

        async void Button_Clicked_1(object sender, System.EventArgs e)
        {
            // Cancel path: the pop raises OnDisappearing, which makes Show return false.
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Ignored when a save already completed the task with true.
            _tcs?.TrySetResult(false);
        }
        public async System.Threading.Tasks.Task<bool> Show()
        {
            _tcs = new System.Threading.Tasks.TaskCompletionSource<bool>();
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(this);

            // Waits past the push until a save or the popup closing completes the task.
            return await _tcs.Task;
        }

    }
}

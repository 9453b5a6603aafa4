/*
 * Popup that lets the user choose an attachment type, pick a photo from the gallery or take one
 * with the camera, upload it, and record it as a customer attachment. Before the page appears, the
 * caller must set AttachmentList, the attachments already sent, and For, the audience string that
 * is passed to the API and picks which mandatory flag applies. On appearing, fillAttachmentType
 * loads the types, drops any already present in AttachmentList, marks the mandatory ones and fills
 * the picker. The two photo handlers store the chosen file in _mediafile. Button_Clicked uploads
 * that file, then saves the attachment record with the file name the server returns. Show returns
 * true after a successful save and false after cancel.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Rg.Plugins.Popup.Services;
using Solmedex.Helpers;
using Solmedex.Model;
using Solmedex.Model.Tables;
using Solmedex.Model.Views;
using Solmedex.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Solmedex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PhotoUploader : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// Must be non-null when the page appears, because fillAttachmentType calls FindIndex on
        /// it; a null list ends up as an error toast through the catch.
        /// </summary>
        public List<CustomerAttachment> AttachmentList { get; set; }
        /// <summary>
        /// The values student and teacher choose their own mandatory flag; any other value,
        /// including null, uses the personnel flag.
        /// </summary>
        public string For { get; set; }

        private TaskCompletionSource<bool> _tcs;
        /// <summary>
        /// The most recently chosen photo; it is disposed and replaced on each new pick or capture,
        /// and read by the upload button.
        /// </summary>
        private MediaFile _mediafile;

        public PhotoUploader()
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                await fillAttachmentType();
            }
            else
            {
                var message = "اینترنت شما قطع است";
                DependencyService.Get<IMessage>().ShortTime(message);
            }
        }

        private async Task fillAttachmentType()
        {
            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();

                ApiBase apiBase = new ApiBase();
                var attachmentTypeList = await apiBase.SelectAllAttachmentTypeAsync(Settings.Company_ID, For);
                var new_attachmentTypeList = new List<Pub_AttachmentType>();

                // No types at all: a message is shown and the photo buttons are hidden. The
                // loading page is hidden here because the early return skips the hide at the end.
                if (attachmentTypeList.Count == 0)
                {
                    lblMsg.Text = "لازم نیست چیزی بفرستید!";
                    lblMsg.IsVisible = true;
                    imgPreview.IsVisible = false;
                    btnPick.IsVisible = false;
                    btnTake.IsVisible = false;

                    DependencyService.Get<ILodingPageService>().HideLoadingPage();
                    return;
                }

                // Keeps only types that have no entry in AttachmentList. Example: the API returns
                // types 5, 7 and 9, and AttachmentList holds a type 7 attachment, so the picker
                // gets 5 and 9, with 5 preselected. Kept types with the audience's Force flag get
                // a suffix appended to AttachmentType_Name.
                for (int i = 0; i < attachmentTypeList.Count; i++)
                {
                    //اگر قبلا فایلی ارسال نشده باشد اضافه می شود
                    if (AttachmentList.FindIndex(x => x.Attachment_AttachmentType_Ref == attachmentTypeList[i].AttachmentType_ID) < 0)
                    {
                        if (For == "student")
                        {
                            if (attachmentTypeList[i].AttachmentType_ForceForStudent)
                            {
                                attachmentTypeList[i].AttachmentType_Name += " (ضروری)";
                            }
                        }
                        else if (For == "teacher")
                        {
                            if (attachmentTypeList[i].AttachmentType_ForceForTeacher)
                            {
                                attachmentTypeList[i].AttachmentType_Name += " (ضروری)";
                            }
                        }
                        else
                        {
                            if (attachmentTypeList[i].AttachmentType_ForceForPersonnel)
                            {
                                attachmentTypeList[i].AttachmentType_Name += " (ضروری)";
                            }
                        }
                        new_attachmentTypeList.Add(attachmentTypeList[i]);
                    }
                }

                pickerAttachType.ItemsSource = new_attachmentTypeList;

                // When every type already has an attachment, the form is disabled the same way as
                // in the empty case; otherwise the first remaining type is preselected.
                if (new_attachmentTypeList.Count == 0)
                {
                    lblMsg.Text = "همه ضمايم قبلا ارسال شده است";
                    lblMsg.IsVisible = true;
                    imgPreview.IsVisible = false;
                    btnPick.IsVisible = false;
                    btnTake.IsVisible = false;
                }
                else
                {
                    pickerAttachType.SelectedIndex = 0;
                }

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
                    DependencyService.Get<IMessage>().LongTime("متاسفانه خطایی رخ داده است" + ex.Message);
                }
            }
        }

        private async void Handle_Clicked(object sender, EventArgs e)
        {
            // Initialize is awaited before the support flags are read.
            await CrossMedia.Current.Initialize();

            if (!CrossMedia.Current.IsPickPhotoSupported)
            {
                await DisplayAlert("خطا", "انتخاب عکس در دسترس نمی باشد", "تایید");
                return;
            }
            // The previous file is released before a new pick. If the user cancels, the field is
            // left null and upload is blocked until another photo is chosen.
            _mediafile?.Dispose();
            _mediafile = await CrossMedia.Current.PickPhotoAsync();

            if (_mediafile == null)
                return;

            // The lambda reads the field each time the image source asks for a stream, opening a
            // fresh stream from the current file.
            imgPreview.Source = ImageSource.FromStream(() =>
            {
                return _mediafile.GetStream();
            });
        }

        private async void Handle_Clicked_1(object sender, EventArgs e)
        {
            await CrossMedia.Current.Initialize();

            // Capture needs both an available camera and take-photo support.
            if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
            {
                await DisplayAlert("خطا", "دوربین در دسترس نمی باشد", "تایید");
                return;
            }

            _mediafile?.Dispose();
            // Uses the front camera and compression quality 80. PhotoSize.MaxWidthHeight limits
            // the larger side to 2000 pixels, a copy is saved to the album, and cropping is
            // allowed.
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
                return;

            imgPreview.Source = ImageSource.FromStream(() =>
            {
                return _mediafile.GetStream();
            });
        }

        private async void Button_Clicked(object sender, EventArgs e)
        {
            // Both a photo and an attachment type are required before anything is sent.
            if (_mediafile == null)
            {
                await DisplayAlert("خطا", "تصویری انتخاب نشده است", "تایید");
                return;
            }

            if (pickerAttachType.SelectedItem == null)
            {
                await DisplayAlert("خطا", "نوع ضمیمه را انتخاب نمایید", "تایید");
                return;
            }

            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();

                ApiBase apiBase = new ApiBase();
                // The upload comes first because the attachment record stores the file name
                // returned by the server; a null or empty name is treated as a failed upload.
                var file_name = await apiBase.UploadImage(_mediafile, Settings.AccessToken);
                if (!string.IsNullOrEmpty(file_name))
                {
                    ApiCustomer apiCustomer = new ApiCustomer();
                    CustomerAttachment customerAttachment = new CustomerAttachment();
                    // long.Parse throws on a non-numeric Settings.Customer_ID, which the catch
                    // below reports as an error toast.
                    customerAttachment.Attachment_Customer_Ref = long.Parse(Settings.Customer_ID);
                    customerAttachment.Attachment_AttachmentType_Ref = (pickerAttachType.SelectedItem as Pub_AttachmentType).AttachmentType_ID;
                    customerAttachment.Attachment_FileName = file_name;
                    var res = await apiCustomer.SaveCustomerAttachmentAsync(customerAttachment, Settings.AccessToken);

                    DependencyService.Get<ILodingPageService>().HideLoadingPage();
                    // Only a reply of 1 counts as success here; any other reply is shown as the
                    // alert text, and the popup stays open.
                    if (res == "1")
                    {
                        await DisplayAlert("پیام", "فایل با موفقیت ثبت شد", "تایید");

                        // Show gets true before the popup is popped.
                        _tcs?.SetResult(true);
                        await PopupNavigation.Instance.PopAsync(true); // pop page
                    }
                    else
                    {
                        await DisplayAlert("پیام", res, "تایید");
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
                // An exception text containing 401 sends the user to the Login page; any other
                // error becomes a long toast.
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
            await PopupNavigation.Instance.PopAsync(true); // pop page
            // Cancel pops the popup, then completes Show with false; TrySetResult does nothing if
            // the task was already completed.
            _tcs?.TrySetResult(false);
        }

        public async Task<bool> Show()
        {
            // Each call creates a new source; the task finishes when a save succeeds or cancel is
            // pressed.
            _tcs = new TaskCompletionSource <bool>();
            await PopupNavigation.Instance.PushAsync(this, true);
            return await _tcs.Task;
        }
    }
}

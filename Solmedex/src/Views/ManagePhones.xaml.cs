/*
 * Shows a popup form for adding or editing one customer phone number through the remote API. A
 * caller can await Show, which pushes the page and returns true after a successful save or false
 * after cancel. When the page appears with internet access, fillPhoneType loads the phone types
 * into the picker. If CustomerPhoneRel_ID is nonzero, it also loads the stored phone and prefills
 * the fields. Button_Clicked validates the form and sends it with that same ID. Each API call
 * first shows the shared loading page and hides it on both the success and the error paths.
 */
using System;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using Solmedex.Helpers;
using Solmedex.Model.Tables;
using Solmedex.Model.Views;
using Solmedex.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Solmedex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ManagePhones : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// Zero, left by the parameterless constructor, means a new phone; any other value names
        /// the existing record that fillPhoneType loads and Button_Clicked sends back.
        /// </summary>
        public long CustomerPhoneRel_ID { get; private set; }
        /// <summary>
        /// Completed by the save or cancel handler; it stays null unless the page is opened through
        /// Show, and the ?. calls then skip it.
        /// </summary>
        private TaskCompletionSource<bool> _tcs;

        public ManagePhones()
        {
            InitializeComponent();
        }

        public ManagePhones(long ID)
        {
            InitializeComponent();
            CustomerPhoneRel_ID = ID;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Without internet nothing is loaded, so the picker stays empty and the type check in
            // Button_Clicked blocks saving.
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                await fillPhoneType();
            }
            else
            {
                var message = "اینترنت شما قطع است";
                DependencyService.Get<IMessage>().ShortTime(message);
            }
        }

        private async Task fillPhoneType()
        {
            try
            {
                var selected_index = -1;

                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();

                ApiBase apiBase = new ApiBase();
                // Phone types are loaded first so that the stored phone's type can be matched
                // against this same list below.
                var phoneTypeList = await apiBase.SelectAllPhoneTypeAsync(Settings.Company_ID);
                pickerPhoneType.ItemsSource = phoneTypeList;

                if (CustomerPhoneRel_ID != 0)
                {
                    ApiCustomer apiCustomer = new ApiCustomer();
                    Pub_CustomerPhoneRel phone = await apiCustomer.SelectCustomerPhoneAsync(CustomerPhoneRel_ID.ToString(), Settings.AccessToken);

                    if (phone != null)
                    {
                        // Matches on PhoneType_ID; if the stored type is not in the list, the
                        // index stays -1, the picker stays unselected, and the user must choose a
                        // type before saving.
                        selected_index = phoneTypeList.FindIndex(x => x.PhoneType_ID == phone.CustomerPhoneRel_PhoneType_Ref);

                        if (selected_index > -1)
                        {
                            pickerPhoneType.SelectedItem = phoneTypeList[selected_index];
                        }

                        entNumber.Text = phone.CustomerPhoneRel_Phone;
                        entDesc.Text = phone.CustomerPhoneRel_PhoneCaption;
                        switchSMS.IsToggled = phone.CustomerPhoneRel_Sms;
                    }
                }

                DependencyService.Get<ILodingPageService>().HideLoadingPage();
            }
            catch (Exception ex)
            {
                DependencyService.Get<ILodingPageService>().HideLoadingPage();

                // An exception text containing 401 sends the user to the Login page; any other
                // error is shown as a long toast with the exception message appended.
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

        private async void Button_Clicked(object sender, EventArgs e)
        {
            if (pickerPhoneType.SelectedIndex < 0)
            {
                await DisplayAlert("خطا", "نوع شماره را انتخاب نمایید", "تایید");
                return;
            }

            if (string.IsNullOrEmpty(entNumber.Text))
            {
                await DisplayAlert("خطا", "شماره را وارد نمایید", "تایید");
                return;
            }

            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();

                ApiCustomer apiCustomer = new ApiCustomer();
                CustomerPhone customerPhone = new CustomerPhone();
                // long.Parse throws on a non-numeric Settings.Customer_ID; that exception lands in
                // the catch below and is shown as an error toast.
                customerPhone.CustomerPhoneRel_Customer_Ref = long.Parse(Settings.Customer_ID);
                // Sends 0 for a new phone, or the ID of the record that fillPhoneType loaded.
                customerPhone.CustomerPhoneRel_ID = CustomerPhoneRel_ID;
                customerPhone.CustomerPhoneRel_PhoneType_Ref = (pickerPhoneType.SelectedItem as Pub_PhoneType).PhoneType_ID;
                customerPhone.CustomerPhoneRel_Phone = entNumber.Text;
                customerPhone.CustomerPhoneRel_PhoneCaption = entDesc.Text;
                customerPhone.CustomerPhoneRel_Sms = switchSMS.IsToggled;
                var res = await apiCustomer.SaveCustomerPhoneAsync(Settings.Customer_ID, customerPhone, Settings.AccessToken);

                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                // A reply of either 1 or 2 counts as success; any other reply is shown verbatim as
                // the alert text, and the popup stays open for correction.
                if (res == "1" || res == "2")
                {
                    await DisplayAlert("پیام", "شماره با موفقیت ذخیره شد", "تایید");

                    // The awaiting Show call gets true before the popup is popped.
                    _tcs?.SetResult(true);
                    await PopupNavigation.Instance.PopAsync(true); // pop page
                }
                else
                {
                    await DisplayAlert("پیام", res, "تایید");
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
                    DependencyService.Get<IMessage>().LongTime("متاسفانه خطایی رخ داده است" + ex.Message);
                }
            }
        }

        private async void Button_Clicked_1(object sender, EventArgs e)
        {
            // Cancel pops the popup first, then completes Show with false; TrySetResult does not
            // throw if the task was already completed.
            await PopupNavigation.Instance.PopAsync(true); // pop page
            _tcs?.TrySetResult(false);
        }

        public async Task<bool> Show()
        {
            // Each call creates a fresh source, so each Show awaits its own result; the returned
            // task finishes only when the save or cancel handler sets it.
            _tcs = new TaskCompletionSource<bool>();
            await PopupNavigation.Instance.PushAsync(this, true);
            return await _tcs.Task;
        }
    }
}

/*
 * Lists the user's messages fetched with category "2" in pages of 15. The user can move a message
 * to the trash or open it. On each appearance with internet, the page fetches the total count and
 * builds an InfiniteScrollCollection: its OnLoadMore fetches the next page, and its OnCanLoadMore
 * stops once the total is reached. It then loads the first page and binds it to MsgListView. A
 * delete updates this page's count and tab badge and also those of the TrashPage passed to the
 * constructor, so both badges show the move without a reload.
 */
using FFImageLoading.Svg.Forms;
using Plugin.Badge.Abstractions;
using Solmedex.Helpers;
using Solmedex.Model.Tables;
using Solmedex.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using Xamarin.Forms.Xaml;

namespace Solmedex.Messaging
{
    public partial class SentPage : ContentPage
    {
        private bool _isBusy { get; set; }
        private const int PageSize = 15;
        /// <summary>
        /// Server-reported total for this list. OnCanLoadMore compares the loaded count against it,
        /// and the delete handler lowers it before writing it to the tab badge.
        /// </summary>
        public int ItemsCount { get; set; }
        /// <summary>
        /// The TrashPage whose ItemsCount and badge are raised when a message is moved there.
        /// </summary>
        public TrashPage trashPage { get; set; }
        /// <summary>
        /// True when the server count is zero. This auto-property raises no change notification, so
        /// bindings pick it up only when BindingContext is assigned after it changes.
        /// </summary>
        public bool FooterIsVisible { get; private set; }
        public InfiniteScrollCollection<Pub_MessageUser> Items { get; set; }
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
            }
        }
        public SentPage(TrashPage trPage)
        {
            InitializeComponent();
            trashPage = trPage;
        }
        protected override async void OnAppearing()
        {
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                // The loading overlay is initialised before any Show or Hide call below and inside
                // OnLoadMore uses it.
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                try
                {
                    var apiUsers = new ApiUsers();
                    DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                    // Only the total is fetched here; the messages come from OnLoadMore. The "2"
                    // argument is what separates this list from TrashPage, which makes the same
                    // calls with "3".
                    var count = await apiUsers.SelectUserMessagesCountAsync(Settings.User_ID, "2", Settings.Company_ID, "0", "null", Settings.AccessToken);
                    this.ItemsCount = count;
                    this.FooterIsVisible = count == 0;
                    DependencyService.Get<ILodingPageService>().HideLoadingPage();
                    // A new collection is built on every appearance, so coming back to this tab
                    // reloads from page 1 with the current server count.
                    Items = new InfiniteScrollCollection<Pub_MessageUser>
                    {
                        OnLoadMore = async () =>
                        {
                            DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                            this.IsBusy = true;
                            try
                            {
                                // load the next page
                                int pageNumber = Items.Count / PageSize;
                                // Integer division gives the number of full pages loaded, and
                                // adding one gives the next page: 30 loaded gives page 3. After a
                                // delete the count can fall mid-page, e.g. 29 gives page 2 again,
                                // which re-fetches rows already shown.
                                pageNumber++;

                                var items = await apiUsers.SelectUserMessagesAsync(pageNumber.ToString(), PageSize.ToString(), Settings.User_ID, "2", Settings.Company_ID, "0", Settings.AccessToken);
                                // Drops messages whose Message_UserID is already in Items, so a
                                // re-fetched page adds only rows not yet shown.
                                return items.Where(i => !Items.Any(m => m.Message_UserID == i.Message_UserID));
                            }
                            finally
                            {
                                // Inside finally so the busy flag and the overlay are cleared even
                                // when the request throws.
                                this.IsBusy = false;

                                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                            }
                        },
                        OnCanLoadMore = () =>
                        {
                            // Reports whether more pages remain; with a total of 32 it stays true
                            // until 32 rows are loaded.
                            return Items.Count < this.ItemsCount;
                        }
                    };

                    // Requests the first page explicitly; later pages come through OnLoadMore.
                    await Items.LoadMoreAsync();

                    // ItemsSource is assigned on the main thread because the list view must be
                    // updated there.
                    Device.BeginInvokeOnMainThread(() => MsgListView.ItemsSource = Items);

                }
                catch (Exception ex)
                {
                    DependencyService.Get<ILodingPageService>().HideLoadingPage();
                    // Errors whose message contains "401" are dropped with no toast; any other
                    // error shows its message appended to a generic error notice.
                    if (!ex.Message.Contains("401"))
                    {
                        DependencyService.Get<IMessage>().LongTime("متاسفانه خطایی رخ داده است" + ex.Message);
                    }

                }
                // Assigned after loading so bindings such as FooterIsVisible read the values just
                // set.
                this.BindingContext = this;
            }
            else
            {
                string toast = "اینترنت شما قطع است";
                DependencyService.Get<IMessage>().ShortTime(toast);
            }

            base.OnAppearing();
        }
        async void btnDelete_Clicked(object sender, EventArgs e)
        {

            // Asks for confirmation; declining returns before any overlay or request.
            bool answer = await DisplayAlert("اخطار", "آیا این پیام به حذف شده ها منتقل شود؟", "بله", "خیر");

            if (!answer)
            {
                return;
            }

            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                var apiUsers = new ApiUsers();
                // The row comes from the button's BindingContext and the id from its
                // CommandParameter. The id is parsed as long, so a non-numeric parameter throws
                // into the catch below.
                var selectedMsg = (sender as Button).BindingContext as Pub_MessageUser;
                var messageUserId = long.Parse((sender as Button).CommandParameter.ToString());
                var result = await apiUsers.DeleteMessageUserAsync(messageUserId.ToString(), Settings.AccessToken);
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                // The API signals success with the string "1"; any other string is shown to the
                // user as-is.
                if (result == "1")
                {
                    // Removes the row locally instead of reloading, then shifts one from this
                    // tab's count and badge to the trash tab's: 10 sent and 4 trashed become 9 and
                    // 5.
                    Items.Remove(selectedMsg);
                    this.ItemsCount--;
                    TabBadge.SetBadgeText(this, ItemsCount.ToString());
                    this.trashPage.ItemsCount++;
                    TabBadge.SetBadgeText(this.trashPage, trashPage.ItemsCount.ToString());
                }
                else
                {
                    await DisplayAlert("پیام", result, "تایید");
                }

            }
            catch (Exception ex)
            {
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                // Here a 401 sends the user to Login, whereas OnAppearing only suppresses it.
                if (ex.Message.Contains("401"))
                {
                    await this.Navigation.PushAsync(new Login());
                }
                else
                {
                    DependencyService.Get<IMessage>().LongTime("متاسفانه خطایی رخ داده است" + ex.Message);
                }

            }
        }
        async void ViewMessage_Tapped(object sender, EventArgs e)
        {
            var selectedItem = (sender as XF.Material.Forms.UI.MaterialCard).BindingContext as Pub_MessageUser;
            // Marks the message to show its recipient before it becomes the BindingContext of the
            // view page.
            selectedItem.ShowRecipient = true;
            var page = new ViewMessagePage
            {
                BindingContext = selectedItem,
            };
            await this.Navigation.PushAsync(page);
        }
    }
}

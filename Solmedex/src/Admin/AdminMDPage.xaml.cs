/*
 * Builds the admin master-detail shell and routes menu choices. The constructor hides the
 * navigation bar, loads the XAML, subscribes to the master list's selection, and opens a
 * navigation stack rooted at the dashboard page; that page gets a callback that opens or closes
 * the menu. The selection handler branches on CommandName: logout asks for confirmation, then
 * clears the stored session values and replaces the application's main page; dashboard rebuilds
 * the detail stack; any other entry creates its page by reflection and pushes it. The selection is
 * cleared at the end so the same entry can fire again.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Solmedex.Admin
{
    public partial class AdminMDPage : MasterDetailPage
    {
        public AdminMDPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();

            // InitializeComponent must run first, since the master page and its list are only
            // available after the XAML loads.
            MasterPage.ListView.ItemSelected += ListView_ItemSelected;
            Detail = new NavigationPage(new AdminMDPageDetail(() => OnToggleRequest()));
        }

        private void OnToggleRequest()
        {
            IsPresented = !IsPresented;
        }

        private async void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Items of any other type, and a selection cleared to null, stop here, so clearing the
            // selection at the end does not re-enter navigation.
            var item = e.SelectedItem as AdminMDPageMenuItem;
            if (item == null)
                return;

            if (item.CommandName == "logout")
            {
                var answer = await DisplayAlert("اخطار", "آیا می خواهید از ناحیه کاربری خارج شوید؟", "بله", "خیر");
                // A confirmed logout returns before the selection is cleared, because the whole
                // page is replaced. A declined logout falls through and only clears the selection.
                if (answer == true)
                {
                    Helpers.Settings.User_ID = "";
                    Helpers.Settings.AccessToken = "";
                    Helpers.Settings.Customer_ID = "0";
                    Helpers.Settings.Password = "";
                    Helpers.Settings.Branch_ID = "0";
                    Helpers.Settings.Company_ID = "0";
                    Application.Current.MainPage = new MainPage();
                    return;
                }
            }
            else if (item.CommandName == "dashboard")
            {
                // Replacing Detail throws away any pages pushed on the old stack, so the dashboard
                // always starts fresh.
                Detail = new NavigationPage(new AdminMDPageDetail(() => OnToggleRequest()));

                IsPresented = false;
                this.Detail.Title = item.Title;
            }
            else
            {
                // TargetType must be a Page type with a public parameterless constructor, or this
                // throws. Entries without their own type fall back to the dashboard type set by
                // the menu item constructor.
                var page = (Page)System.Activator.CreateInstance(item.TargetType);
                page.Title = item.Title;
                await Detail.Navigation.PushAsync(page);
                IsPresented = false;
            }

            MasterPage.ListView.SelectedItem = null;
        }
    }
}

/*
 * Master-detail shell whose menu items drive the detail area. Logout asks for confirmation and
 * ends the process, dashboard rebuilds the start page, help opens the online help, and any other
 * item is created from its TargetType and pushed.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Solmedex
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : MasterDetailPage
    {
        public MainPage()
        {

            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
            MasterPage.ListView.ItemSelected += ListView_ItemSelected;
            // MainPageDetail receives OnToggleRequest so it can open or close the menu by flipping
            // IsPresented.
            Detail = new NavigationPage(new MainPageDetail(OnToggleRequest));
        }
        void OnToggleRequest()
        {
            IsPresented = !IsPresented;
        }

        /// <summary>
        /// This constructor builds a new MainPageMaster and wraps the given page as detail. It does
        /// not attach the ItemSelected handler.
        /// </summary>
        public MainPage(Page detailpage)
        {
            Master = new MainPageMaster();
            Detail = new NavigationPage(detailpage);
        }

        async void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {

            var item = e.SelectedItem as MainPageMenuItem;
            if (item == null)
                return;
            if (item.CommandName == "logout")
            {
                var result = await DisplayAlert("اخطار", "آیا می خواهید از برنامه خارج شوید؟", "بله", "خیر");
                if (result)
                {
                    System.Diagnostics.Process.GetCurrentProcess().CloseMainWindow();
                    System.Diagnostics.Process.GetCurrentProcess().Kill();
                }

            }
            else if (item.CommandName == "dashboard")
            {
                Detail = new NavigationPage(new MainPageDetail(OnToggleRequest));
                IsPresented = false;
                Detail.Title = item.Title;
            }
            else if (item.CommandName == "help")
            {
                await Xamarin.Essentials.Launcher.OpenAsync(new Uri(Helpers.Settings.Web_URL + "/Help/App/index.html"));
                IsPresented = false;
            }
            else
            {
                // TargetType must be a Page type with a public parameterless constructor. Pushing
                // the page onto the current detail stack keeps Back navigation.
                Page newPage = (Page)Activator.CreateInstance(item.TargetType);
                newPage.Title = item.Title;

                await Detail.Navigation.PushAsync(newPage);

                IsPresented = false;
            }

            // Clearing the selection lets the same item fire again. The handler then runs once
            // more with null and returns early.
            MasterPage.ListView.SelectedItem = null;
        }


    }
}

/*
 * Master-detail shell built from a role's menu entries plus fixed messages and logout entries. The
 * first entry's page opens as the initial detail inside a NavigationPage. Later selections push
 * onto that detail's stack, except logout, which asks for confirmation and then clears settings.
 */
using Solmedex.Messaging;
using System;
using System.Linq;
using Xamarin.Forms;

namespace Solmedex
{
    public class RoleMDPage : MasterDetailPage
    {
        private readonly MainPageMaster masterPage;

        public RoleMDPage(params MainPageMenuItem[] rolePages)
        {
            NavigationPage.SetHasNavigationBar(this, false);
            var menuItems = rolePages.Concat(new[]
            {
                new MainPageMenuItem { Id = 90, Title = "پیام ها", Icon = "ic_inbox.png", TargetType = typeof(MessaginPageTab) },
                new MainPageMenuItem { Id = 99, Title = "خروج", Icon = "ic_menu_logout.png", CommandName = "logout" },
            }).ToArray();
            masterPage = new MainPageMaster(menuItems);
            Master = masterPage;
            masterPage.ListView.ItemSelected += ListView_ItemSelected;
            // With no role pages, the first entry is the messages page.
            Detail = new NavigationPage(CreatePage(menuItems[0]));
        }

        private static Page CreatePage(MainPageMenuItem item)
        {
            // TargetType must be a Page type with a parameterless constructor. The logout entry
            // has no TargetType, so it is handled before reaching this method.
            var page = (Page)Activator.CreateInstance(item.TargetType);
            page.Title = item.Title;
            return page;
        }

        private async void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = e.SelectedItem as MainPageMenuItem;
            if (item == null)
                return;

            if (item.CommandName == "logout")
            {
                if (await DisplayAlert("اخطار", "آیا می خواهید از ناحیه کاربری خارج شوید؟", "بله", "خیر"))
                {
                    App.ClearSettings(true);
                    return;
                }
            }
            else
            {
                await Detail.Navigation.PushAsync(CreatePage(item));
                IsPresented = false;
            }

            // Clearing the selection lets the same entry be picked again; the null selection this
            // raises returns at the check above.
            masterPage.ListView.SelectedItem = null;
        }
    }
}

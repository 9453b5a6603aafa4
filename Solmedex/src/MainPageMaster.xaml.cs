/*
 * Menu page that shows its items in MenuItemsListView, with four default entries supplied by the
 * parameterless constructor.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Solmedex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPageMaster : ContentPage
    {
        /// <summary>
        /// Exposes the same ListView instance as MenuItemsListView to other code.
        /// </summary>
        public ListView ListView;

        /// <summary>
        /// Each entry sets either TargetType, naming a page type, or CommandName, naming an action.
        /// Their Ids run from 0 to 3.
        /// </summary>
        public MainPageMaster() : this(new[]
            {
                new MainPageMenuItem { Id = 0, Title = "پیشخوان", Icon = "ic_menu_dashboard.png", CommandName = "dashboard" },
                new MainPageMenuItem { Id = 1, Title = "ورود", Icon = "ic_menu_login.png", TargetType = typeof(Login) },
                new MainPageMenuItem { Id = 2, Title = "راهنما", Icon = "ic_menu_help.png", CommandName = "help" },
                new MainPageMenuItem { Id = 3, Title = "خروج", Icon = "ic_menu_logout.png", CommandName = "logout" },
            })
        {
        }

        public MainPageMaster(IEnumerable<MainPageMenuItem> menuItems)
        {
            InitializeComponent();

            ListView = MenuItemsListView;
            // Copied into a new List, so later changes to the caller's sequence do not alter the
            // menu.
            MenuItemsListView.ItemsSource = new List<MainPageMenuItem>(menuItems);
        }
    }
}

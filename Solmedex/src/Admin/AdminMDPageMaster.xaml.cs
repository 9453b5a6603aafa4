/*
 * Builds the admin menu. The constructor loads the XAML, exposes the list view through a public
 * field so the owning master-detail page can subscribe to its selection, then fills MenuItems and
 * binds it to the list.
 */
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Solmedex.Admin
{
    public partial class AdminMDPageMaster : ContentPage
    {
        /// <summary>
        /// Public field so the owning page can attach its ItemSelected handler to this list.
        /// </summary>
        public ListView ListView;

        public AdminMDPageMaster()
        {
            InitializeComponent();

            // Runs after InitializeComponent, because the named list only exists once the XAML has
            // loaded.
            ListView = MenuItemsListView;
            createMenu();
        }

        public ObservableCollection<AdminMDPageMenuItem> MenuItems { get; set; }

        private void createMenu()
        {
            // Only the dashboard and logout entries set CommandName; the rest leave it null, so
            // selecting them pushes their TargetType. The Id values are not consecutive (0, 1, 2,
            // 4, 5, 11), and nothing here reads them. Logout sets no TargetType, so it keeps the
            // constructor default.
            MenuItems = new ObservableCollection<AdminMDPageMenuItem>(new[]
                        {
                new AdminMDPageMenuItem { Id = 0, Title = "پیشخوان", TargetType = typeof(AdminMDPageDetail), Icon = "ic_menu_dashboard.png", CommandName = "dashboard" },
                new AdminMDPageMenuItem { Id = 1, Title = "گزارش همه شعب", TargetType = typeof(AllBranchReport), Icon = "all_report64.png" },
                new AdminMDPageMenuItem { Id = 2, Title = "گزارش هر شعبه", TargetType = typeof(BranchListPage), Icon = "bank64.png" },
                new AdminMDPageMenuItem { Id = 4, Title = "گزارش ورود و خروج", TargetType = typeof(AttendReportPage), Icon = "ic_checkin_list.png" },
                new AdminMDPageMenuItem { Id = 5, Title = "پیام ها", TargetType = typeof(Messaging.MessaginPageTab), Icon = "ic_inbox.png" },
                new AdminMDPageMenuItem { Id = 11, Title = "خروج", CommandName = "logout", Icon = "ic_menu_logout.png" },
            });

            MenuItemsListView.ItemsSource = MenuItems;
        }
    }
}

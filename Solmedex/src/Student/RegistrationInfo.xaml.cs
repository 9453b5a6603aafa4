/*
 * Tabbed page that groups five child pages for one registration, each built with the same
 * registration ID. The tab bar sits at the bottom on Android, and the page title follows the
 * selected tab.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

namespace Solmedex.Student
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegistrationInfo : Xamarin.Forms.TabbedPage
    {
        string RegID = "0";
        public RegistrationInfo()
        {
            InitializeComponent();
        }

        public RegistrationInfo(string regID, string clsId) : this()
        {
            RegID = regID;
            Children.Add(new RegInfo(regID));
            Children.Add(new ClassTimePage(regID, 0));
            Children.Add(new RegPayments(regID));
            Children.Add(new RegScores(regID));
            Children.Add(new RegAttend(regID));
            On<Xamarin.Forms.PlatformConfiguration.Android>().SetToolbarPlacement(ToolbarPlacement.Bottom);
        }
        private void TabbedPage_CurrentPageChanged(object sender, EventArgs e)
        {
            if (CurrentPage != null)
            {
                // Copies the selected child's title so the bar shows the open tab's name; the null
                // check covers moments when there is no current page.
                this.Title = CurrentPage.Title;
            }

        }
    }
}

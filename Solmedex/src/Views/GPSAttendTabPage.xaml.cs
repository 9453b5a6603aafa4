/*
 * A tab container for two attendance pages. The tab bar sits at the bottom on Android, and the
 * page title follows whichever tab is selected.
 */
#pragma warning disable 1591

namespace Solmedex.Views {
    using System;
    using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
    using Xamarin.Forms.Xaml;
    
    
    [global::Xamarin.Forms.Xaml.XamlFilePathAttribute("Views\\GPSAttendTabPage.xaml")]
    public partial class GPSAttendTabPage : global::Xamarin.Forms.TabbedPage {
        
        public GPSAttendTabPage() {
            this.InitializeComponent();

            // Tabs appear in the order they are added, with GPSAttendPage first and the records
            // page second.
            Children.Add(new GPSAttendPage());
            Children.Add(new GPSAttendRecsPage());

            On<Xamarin.Forms.PlatformConfiguration.Android>().SetToolbarPlacement(Xamarin.Forms.PlatformConfiguration.AndroidSpecific.ToolbarPlacement.Bottom);
        }

        void Handle_CurrentPageChanged(object sender, System.EventArgs e)
        {
            if (this.CurrentPage != null)
            {
                // Copies the selected child's title so the bar shows it. This is skipped while no
                // page is current.
                this.Title = this.CurrentPage.Title;
            }

        }

    }
}

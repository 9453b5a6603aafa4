/*
 * A tab page for one free exam that holds the payment details page and the scores page, both built
 * from the same ID. Its title follows the selected tab's title, and on Android the tab bar sits at
 * the bottom.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;

namespace Solmedex.Student
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FreeExamDtlTab : TabbedPage
    {
        public string FID { get; set; }
        public FreeExamDtlTab(string feId)
        {
            InitializeComponent();
            Children.Add(new FreeExamDtlPage(feId));
            Children.Add(new FreeExamScoresPage(feId));
            On<Xamarin.Forms.PlatformConfiguration.Android>().SetToolbarPlacement(ToolbarPlacement.Bottom);
        }

        private void Handle_CurrentPageChanged(object sender, EventArgs e)
        {
            // Copies the child page's title so the header names the active tab.
            if (this.CurrentPage != null)
                this.Title = CurrentPage.Title;
        }
    }
}

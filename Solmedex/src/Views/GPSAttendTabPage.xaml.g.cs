#pragma warning disable 1591

namespace Solmedex.Views {
    using Xamarin.Forms;
    
    public partial class GPSAttendTabPage : global::Xamarin.Forms.TabbedPage {
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private void InitializeComponent() {
#line 1 "Views\\GPSAttendTabPage.xaml"
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(GPSAttendTabPage));
            
#line default
#line hidden
        }
    }
}

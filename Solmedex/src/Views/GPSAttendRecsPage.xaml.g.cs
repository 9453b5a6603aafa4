#pragma warning disable 1591

namespace Solmedex.Views {
    using Xamarin.Forms;
    
    public partial class GPSAttendRecsPage : global::Xamarin.Forms.ContentPage {
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private void InitializeComponent() {
#line 1 "Views\\GPSAttendRecsPage.xaml"
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(GPSAttendRecsPage));
            
#line default
#line hidden
#line 12 "Views\\GPSAttendRecsPage.xaml"
            this.stackDate = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "stackDate");
            
#line default
#line hidden
#line 14 "Views\\GPSAttendRecsPage.xaml"
            this.entDate = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Solmedex.CustomRenders.MyEntry>(this, "entDate");
            
#line default
#line hidden
#line 88 "Views\\GPSAttendRecsPage.xaml"
            this.AttendListView = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ListView>(this, "AttendListView");
            
#line default
#line hidden
        }
    }
}

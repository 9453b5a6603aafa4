#pragma warning disable 1591

namespace Solmedex.Views {
    using Xamarin.Forms;
    
    public partial class HomeworkPhotoUploader : global::Rg.Plugins.Popup.Pages.PopupPage {
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private void InitializeComponent() {
#line 1 "Views\\HomeworkPhotoUploader.xaml"
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(HomeworkPhotoUploader));
            
#line default
#line hidden
#line 26 "Views\\HomeworkPhotoUploader.xaml"
            this.btnPick = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::XF.Material.Forms.UI.MaterialButton>(this, "btnPick");
            
#line default
#line hidden
#line 29 "Views\\HomeworkPhotoUploader.xaml"
            this.btnTake = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::XF.Material.Forms.UI.MaterialButton>(this, "btnTake");
            
#line default
#line hidden
#line 31 "Views\\HomeworkPhotoUploader.xaml"
            this.imgPreview = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Image>(this, "imgPreview");
            
#line default
#line hidden
#line 80 "Views\\HomeworkPhotoUploader.xaml"
            this.lblMsg = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "lblMsg");
            
#line default
#line hidden
        }
    }
}

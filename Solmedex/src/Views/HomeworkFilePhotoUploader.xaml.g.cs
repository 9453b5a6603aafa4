#pragma warning disable 1591

namespace Solmedex.Views {
    using Xamarin.Forms;
    
    public partial class HomeworkFilePhotoUploader : global::Rg.Plugins.Popup.Pages.PopupPage {
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private void InitializeComponent() {
#line 1 "Views\\HomeworkFilePhotoUploader.xaml"
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(HomeworkFilePhotoUploader));
            
#line default
#line hidden
#line 18 "Views\\HomeworkFilePhotoUploader.xaml"
            this.entName = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "entName");
            
#line default
#line hidden
#line 41 "Views\\HomeworkFilePhotoUploader.xaml"
            this.btnPick = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::XF.Material.Forms.UI.MaterialButton>(this, "btnPick");
            
#line default
#line hidden
#line 44 "Views\\HomeworkFilePhotoUploader.xaml"
            this.btnTake = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::XF.Material.Forms.UI.MaterialButton>(this, "btnTake");
            
#line default
#line hidden
#line 46 "Views\\HomeworkFilePhotoUploader.xaml"
            this.imgPreview = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Image>(this, "imgPreview");
            
#line default
#line hidden
#line 95 "Views\\HomeworkFilePhotoUploader.xaml"
            this.lblMsg = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "lblMsg");
            
#line default
#line hidden
        }
    }
}

/*
 * Page for viewing a message; its code only builds the layout defined in XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Solmedex.Messaging
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViewMessagePage : ContentPage
    {
        public ViewMessagePage()
        {
            InitializeComponent();
        }
    }
}

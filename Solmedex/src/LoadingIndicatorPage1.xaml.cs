/*
 * XAML-compiled page that is handed to the loading page service as its overlay.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Solmedex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoadingIndicatorPage1 : ContentPage
    {
        public LoadingIndicatorPage1()
        {
            InitializeComponent();
        }
    }
}

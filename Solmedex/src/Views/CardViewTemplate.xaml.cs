/*
 * Holds a reusable view whose content is defined entirely in its XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Solmedex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CardViewTemplate : ContentView
    {
        public CardViewTemplate()
        {
            InitializeComponent();
        }
    }
}

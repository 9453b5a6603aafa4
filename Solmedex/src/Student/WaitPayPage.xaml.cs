/*
 * Stores a waiting-list id given to its constructor; the shown code does nothing else with it
 * beyond building the XAML page.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Solmedex.Student
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WaitPayPage : ContentPage
    {
        private string WaitID;

        public WaitPayPage()
        {
            InitializeComponent();
        }


        public WaitPayPage(string waitId)
        {
            InitializeComponent();

            WaitID = waitId;
        }
    }
}

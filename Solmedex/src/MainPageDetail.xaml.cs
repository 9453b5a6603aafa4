/*
 * Detail page of the main menu layout. It hides its navigation bar, forwards taps on the menu
 * button to the callback passed to the constructor, and pushes Login from its login button.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Solmedex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPageDetail : ContentPage
    {
        public MainPageDetail(Action onToggleRequest)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            var tap = new TapGestureRecognizer();
            // The callback is invoked as given; a null callback would throw only when the button
            // is tapped.
            tap.Tapped += (s, e) => { onToggleRequest.Invoke(); };
            btnMenu.GestureRecognizers.Add(tap);
        }

        private async void BtnLogin_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new Login());
        }
    }
}

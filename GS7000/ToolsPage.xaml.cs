/*
 * Serves as a menu page whose button handlers each push a new instance of another page onto the
 * navigation stack, while the back handler pops this page off it.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GS7000
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ToolsPage : ContentPage
    {
        public ToolsPage()
        {
            // Builds the controls declared in the page's XAML, so it runs before any other setup.
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false); // Hide the Navigation Bar
        }
        
        /// <summary>
        /// Each tap creates a fresh page, so nothing from a page pushed earlier is reused.
        /// </summary>
        private async void TestButtonClicked(object sender, System.EventArgs args)
        {
            await Navigation.PushAsync(new TestModePage());
        }
        private async void InitialiseButtonClicked(object sender, System.EventArgs args)
        {
            await Navigation.PushAsync(new InitialisePage());
        }
        private async void SettingsButtonClicked(object sender, System.EventArgs args)
        {
            await Navigation.PushAsync(new SettingsPage());
        }
        private async void RHOverrideButtonClicked(object sender, System.EventArgs args)
        {
            await Navigation.PushAsync(new RHOverridePage());
        }
        private async void OverviewButtonClicked(object sender, System.EventArgs args)
        {
            await Navigation.PushAsync(new OverviewPage());
        }
        private async void BackButtonClicked(object sender, System.EventArgs args)
        {
            // Returns to the page below this one on the stack; with the bar hidden, this button is
            // the page's own way back.
            await Navigation.PopAsync();
        }
    }
}

namespace GS7000
{
    using System;
    using System.Threading.Tasks;

    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

   

    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class InitialisePage : ContentPage
	{
        /// <summary>
        /// Cast assumes the running Application is App, which holds btSocket.
        /// </summary>
        private App app = (App)Application.Current;



        public InitialisePage ()
		{
			InitializeComponent ();
            NavigationPage.SetHasNavigationBar(this, false);
        }


        // Function for the Initialisation button - SendString does the processing
        private async void InitialiseButtonClicked(object sender, EventArgs args)
        {

            // The same string is sent twice, 100 ms apart; the controller gets no single-send path
            // here. The trailing \r\n ends the command line.
            string outputMessage = "status,1,G;init,save\r\n";
            // Send a single message
            await BlueInterface.SendString(outputMessage, app.btSocket);

            // Wait for a while
            await Task.Delay(100);

            //Send a second time
            await BlueInterface.SendString(outputMessage, app.btSocket);

            // Disabling the button blocks a third send from this page instance; only leaving and
            // reopening the page re-enables it.
            buttonInitialise.Text = "Done";
            buttonInitialise.IsEnabled = false;
        }

        // Function for the Back button
        private async void BackButtonClicked(object sender, EventArgs args) 
        {
            await Navigation.PopAsync();
        }

   
    }
}

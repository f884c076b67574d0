/*
 * Shows one storage slot's number and name from the shared app status and lets the user edit the
 * name. On leaving, it sends the cleaned name over the Bluetooth socket twice, then closes the
 * page.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GS7000
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class StorageNamePage : ContentPage
    {
        private App app = (App)Application.Current;
        /// <summary>
        /// Zero-based index into strStat; the outgoing message numbers slots from one.
        /// </summary>
        private int stID;

        public StorageNamePage(int storageID)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            this.stID = storageID;
            labelStorageNumber.Text = app.cStatus.strStat[stID].num.ToString();
            labelStorageName.Text = app.cStatus.strStat[stID].name;
            TextEntry.Text = labelStorageName.Text;
        }

        private async void BackButtonClicked(object sender, EventArgs args)
        {
            var inputMessage = TextEntry.Text;
            // Semicolons and commas separate fields in the outgoing message, so they are swapped
            // out of the name.
            inputMessage = inputMessage.Replace(';', ':');
            inputMessage = inputMessage.Replace(',', '.');
            if (inputMessage.Length > 10)
            {
                inputMessage = inputMessage.Substring(0, 10);
            }
            // For stID 0 and name Box, this gives status,1,S1;name;Box,save followed by CRLF.
            var outputMessage = $"status,1,S{stID + 1:D};name;{inputMessage},save\r\n";
            await BlueInterface.SendString(outputMessage, app.btSocket);
            await Task.Delay(100);
            await BlueInterface.SendString(outputMessage, app.btSocket);
            await Navigation.PopAsync();  
        }
    }
}

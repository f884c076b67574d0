/*
 * Lets the user step one storage's drying relative-humidity set point between 30 and 75 percent.
 * On leaving, the value is sent over the Bluetooth socket only if it differs from the value in
 * app.cStatus.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Newtonsoft.Json;

namespace GS7000
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SetPointDryingPage : ContentPage
    {
        //-----Variables--------
        App app = (App)Application.Current;
        /// <summary>
        /// Working copy of the set point. The shared status value is never changed here, so the
        /// back handler compares against it to detect an edit.
        /// </summary>
        int dryingSP;
        int strID;

        public SetPointDryingPage(int storageID)
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);
            strID = storageID;
            labelStorageNumber.Text = app.cStatus.strStat[strID].num.ToString();
            labelStorageName.Text = app.cStatus.strStat[strID].name;
            dryingSP = app.cStatus.strStat[strID].RHSP;
            labelDryingSP.Text = $"{dryingSP}%";
        }

        void UpButtonClicked(object sender, EventArgs args)
        {
            if (dryingSP < 75) { dryingSP += 1; }
            labelDryingSP.Text = $"{dryingSP}%";
        }

        void DownButtonClicked(object sender, EventArgs args)
        {
            if (dryingSP > 30) { dryingSP -= 1; }
            labelDryingSP.Text = $"{dryingSP}%";
        }

        async void BackButtonClicked(object sender, EventArgs args)
        {
            if (dryingSP != app.cStatus.strStat[strID].RHSP)
            {
                // The storage index is zero-based, so index 2 becomes "S3". For example, a set
                // point of 55 gives "status,1,S3;spdryRH;55,save" followed by CRLF.
                string outputMessage = $"status,1,S{(strID + 1):D};spdryRH;{dryingSP},save\r\n";
                await BlueInterface.SendString(outputMessage, app.btSocket);
                await Task.Delay(100);
                await BlueInterface.SendString(outputMessage, app.btSocket);
            }
            await Navigation.PopAsync();
        }
    }
}

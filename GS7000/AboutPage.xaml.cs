/*
 * Builds an About screen with a fixed model name, the firmware version and serial number from the
 * shared app status, and the installed app version. The values are read once, when the page is
 * constructed.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GS7000
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutPage : ContentPage
    {
        App app = (App)App.Current;
        
        public AboutPage()
        {
            InitializeComponent();

            // With the bar hidden, the back button handler is the page's on-screen way back.
            NavigationPage.SetHasNavigationBar(this, false);

            // Fetch verision info
            var context = Android.App.Application.Context;
            // Flag 0 asks for no extra package details; only VersionName is used.
            var appVersion = context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionName;
            
            this.labelModel.Text = "Model: Grain Safe 7000";
            this.labelFirmware.Text = "Firmware: v" + app.cStatus.FW + " App: v" + appVersion;
            this.labelSerialNumber.Text = "SN: " + app.cStatus.SN;
        }

        private async void BackButtonClicked(object sender, EventArgs args)
        {
            // Pops this page off the navigation stack it was pushed onto.
            await Navigation.PopAsync();
        }

    }
}

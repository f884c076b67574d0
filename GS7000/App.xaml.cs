/*
 * Holds the app-wide state as public fields on the Xamarin.Forms application object: the Bluetooth
 * adapter, socket and device, a controller status object, an output count, fixed buffer and
 * storage limits, and network settings. The constructor sets their starting values and opens a
 * ConnectPage inside a navigation stack.
 */
using System;
using Android.Bluetooth;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GS7000
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Xamarin.Forms.Application
    {
        /// <summary>
        /// The adapter, socket and device start as null, so any reader must handle the unconnected
        /// case.
        /// </summary>
        public BluetoothAdapter btAdapter;
        public BluetoothSocket btSocket;
        public BluetoothDevice btDevice;
        public string btDeviceName;
        public ControllerStatus cStatus;
        public int OutputCount;
        /// <summary>
        /// Being readonly, these two limits can only be set in the constructor, to 12288 and 24.
        /// </summary>
        public readonly int rxBuffSize;
        public readonly int maxStorages;
        public String NetworkSSID;
        public String NetworkPassword;
        public String Server;
        /// <summary>
        /// APN is not set in the constructor, so it stays null while the other three strings start
        /// empty.
        /// </summary>
        public String APN;

        public App()
        {
            InitializeComponent();

            btAdapter = null;
            btDevice = null;
            btSocket = null;
            cStatus = new ControllerStatus();
            OutputCount = 4;

            rxBuffSize = 12288;
            maxStorages = 24;

            NetworkSSID = "";
            NetworkPassword = "";
            Server = "";

            // Wrapping ConnectPage in a NavigationPage lets later pages be pushed onto its stack.
            MainPage = new NavigationPage(new ConnectPage());
        }

        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
        }
    }
}

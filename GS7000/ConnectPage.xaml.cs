/*
 * Lists paired Bluetooth devices whose names start with "GS7000" and connects to the one the user
 * picks. The constructor stores the default adapter on the shared App object and starts an endless
 * loop that rebuilds the list every two seconds while refreshDeviceList is set. OnAppearing and
 * OnDisappearing switch that flag. OnAppearing also ends the process when there is no adapter, and
 * offers to enable Bluetooth when it is off. Picking an entry finds the bonded device by name,
 * opens a socket through BlueInterface, keeps both on App and pushes MainPage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Bluetooth;
using Xamarin.Forms;

namespace GS7000 {

[global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
public partial class ConnectPage : global::Xamarin.Forms.ContentPage {

    /// <summary>
    /// Starts true, so the loop's first tick fills the list even before OnAppearing runs.
    /// </summary>
    bool refreshDeviceList = true;

    List<string> deviceList = new System.Collections.Generic.List<string>();

    // Platform specific code:

    PopMessage popMessage =
        DependencyService.Get<PopMessage>();

    /// <summary>
    /// The adapter, device, socket and device name are stored on the App instance rather than on
    /// this page, so they outlast it.
    /// </summary>
    App app = (App)Application.Current;

    public ConnectPage() {

        InitializeComponent();

        NavigationPage.SetHasNavigationBar(this, false);

        // Set up bluetooth adapter 

        app.btAdapter = BluetoothAdapter.DefaultAdapter; // For this app

        // Not awaited: the first iteration runs synchronously here, then the loop continues on
        // later ticks.
        TimerLoop();
    }
    
    // ------------------------------------------------------------------
    protected override async void OnAppearing() {
        refreshDeviceList = true;

        if (app.btAdapter == null) {
            popMessage.LongAlert("No Bluetooth!");
            // Gives the toast a moment to show before the process is killed.
            await Task.Delay(1000);
            ShutDownApp();
        }

        if (!app.btAdapter.IsEnabled) {
            // Refreshes right away after a short wait, instead of waiting for the next loop tick.
            if (await AlertBluetoothDisabled()) {
                // wait for 2 seconds just in case the bluetooth is slow to turn on
                await Task.Delay(2000);
                ShowPairedDeviceList();
            }
        }
    }
    
    // ------------------------------------------------------------------
    protected override void OnDisappearing() {
        // Stops the loop from replacing the list while another page is on top.
        refreshDeviceList = false;
    }
    
    // ------------------------------------------------------------------
    async void TimerLoop() {
        // This loop runs for the life of the page and is never stopped. Only the refreshDeviceList
        // flag (and a missing adapter, which OnAppearing reports) decides whether a tick rebuilds
        // the list, and each tick waits two seconds.
        while (true) {
            if (refreshDeviceList && app.btAdapter != null) {
                ShowPairedDeviceList();
            }
            await Task.Delay(2000);
        }
    }
    
    // ------------------------------------------------------------------
    void ShutDownApp() {
        // Platform specific
        global::Android.OS.Process.KillProcess(global::Android.OS.Process.MyPid());
        global::Java.Lang.JavaSystem.Exit(0);
    }
    
    // ------------------------------------------------------------------
    async Task<bool> AlertBluetoothDisabled() {
        bool enableBluetooth =
            await DisplayAlert("Bluetooth is not enabled",
                               "Please enable Bluetooth",
                               "Enable Bluetooth", 
                               "Cancel");

        if (enableBluetooth) {
            popMessage.LongAlert("Enabling Bluetooth");
            // Enable only starts turning the adapter on and returns at once, which is why the
            // caller waits before listing devices.
            app.btAdapter.Enable();

            return true;
        }
        else { // exit app
            ShutDownApp();
            return false;
        }
    }

    // ------------------------------------------------------------------
    void ManageBluetoothButtonClicked(object sender, EventArgs args) {
        // Use these android settings instead of xamarin device info
        global::Android.Content.Intent intent =
            new global::Android.Content.Intent();

        // NewTask is required because the activity is started from the application context, not
        // from an Activity.
        intent.SetFlags(global::Android.Content.ActivityFlags.NewTask);
        intent.SetAction(global::Android.Provider.Settings.ActionBluetoothSettings);
        global::Android.App.Application.Context.StartActivity(intent);
    }

    // ------------------------------------------------------------------
    async void DeviceListItemSelected(object sender, EventArgs args) {
        // Clearing SelectedItem after a failure raises this handler again with null; this guard
        // ignores that call.
        if (deviceListView.SelectedItem == null) {
            return;
        }
        
        // The list holds only names, so the device is matched by name; with duplicate names the
        // first bonded match wins.
        app.btDeviceName = deviceListView.SelectedItem.ToString();
        // Find the BlueToothDevice we want to connect to from the name
        app.btDevice =
            app.btAdapter.BondedDevices
            .Where(bd => bd.Name == app.btDeviceName)
            .FirstOrDefault();

        // Happens when the device was unpaired after the list was last refreshed.
        if (app.btDevice == null) {
            popMessage.LongAlert("Error! This device is not paired.");
            deviceListView.SelectedItem = null;
            return;
        }

        popMessage.ShortAlert("Connecting...");

        // A null socket means the connection failed.
        app.btSocket = await BlueInterface.ConnectDevice(app.btDevice);
        if (app.btSocket == null) {
            popMessage.ShortAlert("Error! Unable to connect to this device.");
            deviceListView.SelectedItem = null;
            return;
        }
        popMessage.LongAlert("Connected");

        await Navigation.PushAsync(new MainPage());
    }
    
    // ------------------------------------------------------------------
    void ShowPairedDeviceList() {
        deviceList.Clear();

        // Get devices using BluetoothInterface
        deviceList = BlueInterface.GetListOfPairedDevices(app.btAdapter);

        // Remove everything from the list except Grain Safe 7000 devices
        deviceList = FilterStringList(deviceList, "GS7000");
        
        DisplayDeviceList(deviceList);
    }
    
    // ------------------------------------------------------------------
    void DisplayDeviceList(List<string> list) {
        // Assigning a new list reference makes the ListView redraw, since a plain List gives no
        // change notifications.
        deviceListView.ItemsSource = list;
    }
    
    // ------------------------------------------------------------------
    List<string> FilterStringList(List<string> list, string filter) {
        // Walks backwards so RemoveAt never shifts an item not yet checked; for example, with
        // ["GS7000-1","Phone"], t=1 removes "Phone" and t=0 keeps "GS7000-1". The match is
        // case-sensitive, and the input list itself is changed and returned.
        for (int t = list.Count - 1; t >= 0; t--) {
            if (!list[t].StartsWith(filter)) {
                list.RemoveAt(t);
            }
        }

        return list;
    }
}

}

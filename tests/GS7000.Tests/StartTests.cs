/*
 * Checks the start screen: the app opens on ConnectPage inside a NavigationPage, and the paired
 * list refreshes when the environment's paired devices change. It also checks the Bluetooth-off
 * alert, whose accept enables Bluetooth and lists devices and whose cancel ends the process.
 * Manage Devices opens the system Bluetooth settings.
 */
using Xamarin.Forms;
using Xunit;

namespace GS7000.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartOpensConnectPageInsideNavigationPage()
        {
            var app = AppSession.Launch();

            Assert.StartsWith("ConnectPage", app.Page);
            Assert.IsType<NavigationPage>(Application.Current.MainPage);
        }

        [Fact]
        public void PairedListShowsOnlyControllersAndRefreshes()
        {
            var app = AppSession.Launch();
            Assert.Equal($"ListView [{app.DeviceName}] background #D7EAF9", AppSession.Element(app.Page, "deviceListView"));

            // Another controller is appended to the paired list while the app runs; the list must
            // pick it up without any user action.
            System.Environment.SetEnvironmentVariable("BLUETOOTH_PAIRED",
                System.Environment.GetEnvironmentVariable("BLUETOOTH_PAIRED") + ";GS7000-Added=127.0.0.1:1");

            app.WaitFor(page => AppSession.Element(page, "deviceListView").StartsWith($"ListView [{app.DeviceName}, GS7000-Added]"));
        }

        [Fact]
        public void BluetoothOffAlertEnablesAndLists()
        {
            var app = AppSession.Launch(bluetoothState: "off");
            app.WaitForOutput("alert: Bluetooth is not enabled | Please enable Bluetooth [Enable Bluetooth/Cancel]");
            // With Bluetooth off, the list starts empty until the alert is accepted.
            Assert.StartsWith("ListView []", AppSession.Element(app.Page, "deviceListView"));

            app.Run("accept");

            app.WaitForOutput("toast: Enabling Bluetooth");
            app.WaitFor(page => AppSession.Element(page, "deviceListView").StartsWith($"ListView [{app.DeviceName}]"));
        }

        [Fact]
        public async System.Threading.Tasks.Task BluetoothOffCancelEndsTheApp()
        {
            // A separate Launcher process is used because cancelling ends the app itself, which
            // only a process exit can show.
            var launcher = new System.Diagnostics.ProcessStartInfo("dotnet", "Launcher.dll")
            {
                WorkingDirectory = System.AppContext.BaseDirectory,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            launcher.Environment["BLUETOOTH_STATE"] = "off";
            using var app = System.Diagnostics.Process.Start(launcher);
            var alert = System.Threading.Tasks.Task.Run(() =>
            {
                string line;
                // Reads output until the alert line appears or the stream ends.
                while ((line = app.StandardOutput.ReadLine()) != null && !line.StartsWith("alert: Bluetooth is not enabled"))
                {
                }
            });
            // WaitAsync throws if the alert has not shown within 30 seconds, failing the test.
            await alert.WaitAsync(System.TimeSpan.FromSeconds(30));

            // Standard input stays open: only the answer can end the app.
            app.StandardInput.WriteLine("cancel");

            bool ended = app.WaitForExit(15000);
            // Killing a process that has not exited keeps it from outliving the test before the
            // assert reports the failure.
            if (!ended)
                app.Kill();
            Assert.True(ended);
        }

        [Fact]
        public void ManageDevicesOpensBluetoothSettings()
        {
            var app = AppSession.Launch();

            app.Run("tap manageBluetoothButton");

            app.WaitForOutput("android: start android.settings.BLUETOOTH_SETTINGS");
        }
    }
}

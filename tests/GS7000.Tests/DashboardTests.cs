/*
 * Drives the launched app through AppSession for the connect flow and the dashboard. Commands go
 * in through Run, and the tests observe results through the page text, the toast and alert output,
 * the lines the controller received, and status fields changed on the controller side with
 * EditStatus. They cover the connect toasts, the status labels, the enabled storage buttons, the
 * heartbeat and battery lines, the dropping of over-long lines, reconnecting after silence, and
 * clock sync.
 */
using System;
using System.Globalization;
using System.Linq;
using Xunit;

namespace GS7000.Tests
{
    public class DashboardTests
    {
        [Fact]
        public void ConnectToastsAndOpensDashboard()
        {
            var app = AppSession.Launch();

            app.Run("select deviceListView " + app.DeviceName);

            app.WaitFor(page => page.StartsWith("MainPage"));
            app.WaitForOutput("toast: Connecting...");
            app.WaitForOutput("toast: Connected");
        }

        [Fact]
        public void FailedConnectToastsAndClearsSelection()
        {
            // The extra device is added after a ';' separator, and port 1 has nothing listening,
            // so every connect to it fails.
            var app = AppSession.Launch(otherDevices: ";GS7000-Dead=127.0.0.1:1");

            app.Run("select deviceListView GS7000-Dead");
            app.WaitForOutput("toast: Error! Unable to connect to this device.");
            // Only a cleared selection lets the same row raise ItemSelected again.
            app.Run("select deviceListView GS7000-Dead");

            // Splitting on the message gives three parts only once it has appeared twice, which
            // shows that the second select raised the event again.
            app.WaitFor(_ => app.Output.Split("toast: Error! Unable to connect to this device.").Length == 3);
            Assert.StartsWith("ConnectPage", app.Page);
        }

        [Fact]
        public void DashboardShowsStatusAndSendsHeartbeatThenBattery()
        {
            var app = AppSession.Connected();
            var page = app.Page;

            // Each status value is rendered with one decimal place, and 8.7 is padded to the same
            // width as the two-digit readings.
            Assert.Equal("Label \"14.2\" text #000000", AppSession.Element(page, "labelTempDB"));
            Assert.Equal("Label \"78.5\" text #000000", AppSession.Element(page, "labelRH"));
            Assert.Equal("Label \"12.1\" text #000000", AppSession.Element(page, "labelTempWB"));
            Assert.Equal("Label \" 8.7\" text #000000", AppSession.Element(page, "labelSHWB"));
            Assert.Equal("Label \"Generator Off\" text #000000", AppSession.Element(page, "labelGenerator"));
            Assert.Equal("Label \"System Clock: 13/12/2026 10:15:00\" text #000000", AppSession.Element(page, "labelTime"));
            Assert.Equal("Frame background #D7EAF9", AppSession.Element(page, "frameLeft"));
            // Ten storages are active: Storage 7 opens, 13 and 19 do not.
            Assert.DoesNotContain("(disabled)", AppSession.Element(page, "buttonStorage7"));
            Assert.Contains("(disabled)", AppSession.Element(page, "buttonStorage13"));
            Assert.Contains("(disabled)", AppSession.Element(page, "buttonStorage19"));

            // Setting the alarm flag turns the left frame from the normal blue to orange on the
            // next status update.
            app.EditStatus(status => status["alrmF"] = 1);
            app.WaitFor(p => AppSession.Element(p, "frameLeft") == "Frame background #FFA500");

            // Exactly 29 "status,1,none" heartbeats must come before the first battery line, which
            // is allowed up to 45 seconds to arrive.
            var received = app.WaitForReceived(lines => lines.Any(line => line.StartsWith("battery,")), seconds: 45);
            Assert.Equal(29, received.TakeWhile(line => !line.StartsWith("battery,")).Count(line => line == "status,1,none"));
            Assert.Equal("battery,1.00", received.First(line => line.StartsWith("battery,")));
        }

        [Theory]
        [InlineData(6, true, true, true)]
        [InlineData(13, false, false, true)]
        [InlineData(19, false, false, false)]
        public void StorageButtonsFollowActiveCount(int active, bool storage7, bool storage13, bool storage19)
        {
            var app = AppSession.Connected(status =>
            {
                // All 24 storage entries are set, and only the first `active` are flagged active;
                // with 6 active, Storage 7 is disabled, and with 13 active, only Storage 19 is.
                for (int s = 0; s < 24; s++)
                    status["strStat"][s]["actvF"] = s < active ? 1 : 0;
            });
            var page = app.Page;

            Assert.Equal(storage7, AppSession.Disabled(page, "buttonStorage7"));
            Assert.Equal(storage13, AppSession.Disabled(page, "buttonStorage13"));
            Assert.Equal(storage19, AppSession.Disabled(page, "buttonStorage19"));
        }

        [Fact]
        public void LineLongerThanTwoThirdsOfTheBufferIsDroppedAndReadingGoesOn()
        {
            var app = AppSession.Connected();

            // A 9000-character GS field makes the status line longer than the app accepts; after
            // it, a normal line must still update the generator label.
            app.EditStatus(status => status["GS"] = new string('x', 9000));
            System.Threading.Thread.Sleep(3000);
            app.EditStatus(status => status["GS"] = "Generator On");

            app.WaitFor(p => AppSession.Element(p, "labelGenerator") == "Label \"Generator On\" text #000000");
        }

        [Fact]
        public void ReconnectsAfterEightSecondsWithoutALine()
        {
            var app = AppSession.Connected();

            // Stopping the controller makes the line flow cease, which should raise "Connection
            // lost!" before the controller comes back.
            app.RestartController(running: false);
            app.WaitForOutput("toast: Connection lost!");
            app.RestartController(running: true);

            app.WaitForOutput("toast: Attempting to reconnect...");
            // A heartbeat reaches the new controller once the app has connected again.
            app.WaitForReceived(lines => lines.Contains("status,1,none"));
            // The text after the reconnect toast must contain "Connected", so the connection came
            // back after the attempt and not before it.
            Assert.Contains("toast: Connected", app.Output.Split("toast: Attempting to reconnect...")[1]);
        }

        [Fact]
        public void ClockLabelTapSendsLocalTime()
        {
            var app = AppSession.Connected();

            app.Run("tap labelTime");

            var clock = app.WaitForReceived(lines => lines.Any(line => line.StartsWith("clock,"))).First(line => line.StartsWith("clock,"));
            // Substring(6) drops the "clock," prefix; the remaining time must lie within the last
            // ten seconds.
            var sent = DateTime.ParseExact(clock.Substring(6), "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
            Assert.InRange(sent, DateTime.Now.AddSeconds(-10), DateTime.Now);
            app.WaitForOutput("toast: Clock Synchronised");
        }
    }
}

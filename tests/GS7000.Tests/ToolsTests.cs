/*
 * Tests the tools menu and its pages: overview, fan test, initialise, network settings, RH
 * override and About. Tools connects and opens the tools page with optional status changes, and
 * each test then taps through a page and checks what the controller receives or what the page
 * shows. The network settings tests preset the controller's network, server and APN replies and
 * check the write lines and the length cuts for each entry.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;
using static GS7000.Tests.AppSession;

namespace GS7000.Tests
{
    public class ToolsTests
    {
        /// <summary>
        /// Connects with the given status changes, then opens the tools page and waits for it.
        /// </summary>
        static AppSession Tools(System.Action<Newtonsoft.Json.Linq.JObject> status = null)
        {
            var app = AppSession.Connected(status);
            app.Run("tap buttonTools");
            app.WaitFor(p => p.StartsWith("ToolsPage"));
            return app;
        }

        [Fact]
        public void ToolsMenuOpensEachPageAndReturnsAndPoppedPagesEndTheirLoops()
        {
            var app = Tools();
            // Weak references to each visited page, later checked for collection once the pages
            // have been popped.
            var popped = new List<System.WeakReference>();

            // Each button opens its page, and Back must return to the tools page before the next
            // one is tried.
            foreach (var (button, page) in new[] { ("buttonOverview", "OverviewPage"), ("buttonTest", "TestModePage"),
                ("buttonInitialise", "InitialisePage"), ("buttonSettings", "SettingsPage"), ("buttonRHOverride", "RHOverridePage") })
            {
                app.Run("tap " + button);
                app.WaitFor(p => p.StartsWith(page));
                popped.Add(app.Shown);
                app.Run("tap buttonBack");
                app.WaitFor(p => p.StartsWith("ToolsPage"));
            }
            app.Run("tap buttonBack");

            app.WaitFor(p => p.StartsWith("MainPage"));
            // The overview repaints once a minute, so its loop ends within a minute of Back.
            WaitForCollected(75, popped.ToArray());
        }

        [Fact]
        public void FanTestSendsTestAndFlashesWhileRunning()
        {
            var app = Tools();
            app.Run("tap buttonTest");
            // The control button starts as a blue "Start Test".
            Assert.StartsWith("Button \"Start Test\" text #0000C0", Element(app.WaitFor(p => p.StartsWith("TestModePage")), "buttonControl"));

            app.Run("tap buttonControl");
            app.WaitForSent("status,1,G;test", 1);
            // The test flag only comes from the controller's status, so setting it makes the page
            // show that a test is running.
            app.EditStatus(status => status["tstF"] = 1);

            // While testing, "Stop Test" alternates between red and blue, so both colours must be
            // seen.
            app.WaitFor(p => Element(p, "buttonControl").StartsWith("Button \"Stop Test\" text #C00000"));
            app.WaitFor(p => Element(p, "buttonControl").StartsWith("Button \"Stop Test\" text #0000C0"));
        }

        [Fact]
        public void InitialiseSendsTwiceAndDisablesButton()
        {
            var app = Tools();
            app.Run("tap buttonInitialise");
            app.WaitFor(p => p.StartsWith("InitialisePage"));

            // Tapping sends "init,save" under the G target, then the button turns into a disabled
            // "Done".
            app.Run("tap buttonInitialise");

            app.WaitForSent("status,1,G;init,save");
            app.WaitFor(p => Element(p, "buttonInitialise").StartsWith("Button \"Done\" (disabled)"));
        }

        // Waits for the settings page with these entry texts. A reply read together with a
        // status line keeps that line's start behind its value, so only the start is compared.
        static void WaitForEntries(AppSession app, params string[] entries) =>
            app.WaitFor(p => p.StartsWith("SettingsPage") && entries.All(entry =>
                Element(p, entry.Split('=')[0]).StartsWith("Entry \"" + entry.Split('=')[1])));

        [Fact]
        public void NetworkSettingsReadsWritesAndShowsNewValuesOnReopen()
        {
            var app = Tools();
            // These replies fill the page: the network line holds SSID, password and a trailing
            // 80.
            app.Controller.Network = "FarmNet,secret,80";
            app.Controller.Server = "example.org";
            app.Controller.Apn = "internet";

            app.Run("tap buttonSettings");
            WaitForEntries(app, "EntrySSID=FarmNet", "EntryPassword=secret", "EntryServer=example.org", "EntryAPN=internet");

            // Changing one network field writes the whole network line, keeping the other values
            // as read.
            app.Run("type EntrySSID BarnNet");
            app.WaitForSent("network,write,BarnNet,secret,80");
            // A comma would split the comma-separated write line, so the password is refused with
            // a toast and the old one stays.
            app.Run("type EntryPassword pass,word");
            app.WaitForOutput("toast: No commas in the network name or password");
            app.Run("type EntryServer controller.example.org");
            app.WaitForSent("server,write,controller.example.org");
            app.Run("type EntryAPN mobile");
            app.WaitForSent("apn,write,mobile");

            app.Run("tap buttonBack");
            app.WaitFor(p => p.StartsWith("ToolsPage"));
            app.Run("tap buttonSettings");
            // On reopening, the page reads the values back, showing the written ones and the
            // unchanged password.
            WaitForEntries(app, "EntrySSID=BarnNet", "EntryPassword=secret", "EntryServer=controller.example.org", "EntryAPN=mobile");
        }

        [Fact]
        public void NetworkSettingsCutEntriesToTheirLengths()
        {
            // A controller with no network set never answers, and the SSID stays empty.
            var app = Tools();
            app.Run("tap buttonSettings");
            // The page asks for the network as soon as it opens.
            app.WaitForSent("network,read", 1);

            // Password, server and APN are cut to 30, 126 and 64 characters; the empty SSID leaves
            // nothing between the first two commas.
            app.Run("type EntryPassword " + new string('p', 31));
            app.WaitForSent("network,write,," + new string('p', 30) + ",80");
            app.Run("type EntryServer " + new string('s', 127));
            app.WaitForSent("server,write," + new string('s', 126));
            app.Run("type EntryAPN " + new string('a', 65));
            app.WaitForSent("apn,write," + new string('a', 64));
        }

        [Fact]
        public void RHOverrideSendsChangedValueOnBack()
        {
            var app = Tools();
            app.Run("tap buttonRHOverride");
            Assert.StartsWith("Label \"85%\"", Element(app.WaitFor(p => p.StartsWith("RHOverridePage")), "labelRHOverride"));

            // One Up step raises the 85% override to 86, which is sent on Back with ",save".
            app.Run("tap buttonUp", "tap buttonBack");

            app.WaitForSent("status,1,G;rhoverride;86,save");
        }

        [Theory]
        [InlineData(95, "buttonUp")]
        [InlineData(80, "buttonDown")]
        public void RHOverrideStaysWithinLimitsAndUnchangedSendsNothing(int stored, string button)
        {
            // The RH override is kept between 80 and 95%, so two taps past a limit change nothing
            // and no rhoverride line is sent.
            var app = Tools(status => status["RHOver"] = stored);
            app.Run("tap buttonRHOverride");
            app.WaitFor(p => p.StartsWith("RHOverridePage"));

            app.Run("tap " + button, "tap " + button);
            Assert.StartsWith($"Label \"{stored}%\"", Element(app.Page, "labelRHOverride"));
            app.Run("tap buttonBack");

            app.WaitFor(p => p.StartsWith("ToolsPage"));
            Assert.DoesNotContain(app.Sent, line => line.Contains("rhoverride"));
        }

        [Fact]
        public void AboutShowsModelFirmwareAppVersionAndSerial()
        {
            var app = AppSession.Connected();

            app.Run("tap buttonAbout");

            var page = app.WaitFor(p => p.StartsWith("AboutPage"));
            // Model, firmware and app version, and serial number each appear on their own label,
            // with the firmware taken from the controller.
            Assert.StartsWith("Label \"Model: Grain Safe 7000\"", Element(page, "labelModel"));
            Assert.StartsWith("Label \"Firmware: v2.14 App: v1.0\"", Element(page, "labelFirmware"));
            Assert.StartsWith("Label \"SN: 0042-1234\"", Element(page, "labelSerialNumber"));
            Assert.Equal("Image QuarterSplash", Element(page, "imageSplash"));
        }
    }
}

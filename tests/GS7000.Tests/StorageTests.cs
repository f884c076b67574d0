/*
 * Covers the storage pages reached from the dashboard and the tools overview: the three-per-page
 * storage status view, the per-storage settings page, and its name, set-point and
 * differential-drying sub-pages. Most tests start from storage 3's settings through
 * StorageThreeSettings, change values with taps and swipes, then check the lines the controller
 * receives. Changes go out as "status,1,S<n>;<field>;<value>" items and end in ",save" when a page
 * closes. Limits on start delay, set point, moisture and start weight are checked by tapping past
 * them and reading the label or the absence of a sent line.
 */
using System.Linq;
using Xunit;
using static GS7000.Tests.AppSession;

namespace GS7000.Tests
{
    public class StorageTests
    {
        // The settings page of storage 3, opened from the dashboard's Storage 1 page.
        static AppSession StorageThreeSettings(System.Action<Newtonsoft.Json.Linq.JObject> status = null)
        {
            var app = AppSession.Connected(status);
            app.Run("tap buttonStorage1");
            app.WaitFor(p => p.StartsWith("StoragesPage"));
            app.Run("tap frameRight");
            // frameRight on the Storage 1 page holds the third storage; waiting for its 323.2 fan
            // hours ensures its values have been loaded, not just the page shown.
            app.WaitFor(p => p.StartsWith("StorageSettingsPage") && Element(p, "labelFanHours") == "Label \"323.2\" text #0000C0");
            return app;
        }

        [Fact]
        public void StorageStatusShowsThreeStoragesAndWrapsPages()
        {
            var app = AppSession.Connected();

            app.Run("tap buttonStorage1");
            var page = app.WaitFor(p => p.StartsWith("StoragesPage"));
            Assert.Equal("Label \"North Bin\" text #000000", Element(page, "labelStorage1Name"));
            Assert.Equal("Label \"Auto\" text #000000", Element(page, "labelStorage1Mode"));
            Assert.Equal("Label \"Fan: On\" text #000000", Element(page, "labelStorage1FanState"));
            Assert.Equal("Image SiloAnimation1", Element(page, "imageStorage1"));
            Assert.Equal("Label \"Hours: 123.0\" text #000000", Element(page, "labelStorage1FanHours"));
            Assert.Equal("Label \"Auto(Paused)\" text #000000", Element(page, "labelStorage2Mode"));
            Assert.Equal("Image Silo5", Element(page, "imageStorage2"));

            // Ten storages are active: back from the first page is the page of storage 10.
            app.Run("tap buttonPrevious");
            // Ten active storages in groups of three start pages at 1, 4, 7 and 10, so Previous
            // from the first page lands on 10.
            page = app.WaitFor(p => Element(p, "labelStorage1Number") == "Label \"10\" text #000000");
            // The second slot on that page is storage 11, which is inactive and shown with the
            // Silo6 image.
            Assert.Equal("Label \"Inactivated\" text #000000", Element(page, "labelStorage2Mode"));
            Assert.Equal("Image Silo6", Element(page, "imageStorage2"));
            // Tapping an inactive storage's frame opens nothing.
            app.Run("tap frameCentre");
            Assert.StartsWith("StoragesPage", app.Page);
            // Next from the last page wraps back to storage 1.
            app.Run("tap buttonNext");
            app.WaitFor(p => Element(p, "labelStorage1Number") == "Label \"1\" text #000000");

            // Weak references to the pages are kept so that, after both are popped,
            // WaitForCollected can check that they are collected within 10 seconds.
            var storages = app.Shown;
            app.Run("tap frameRight");
            app.WaitFor(p => p.StartsWith("StorageSettingsPage"));
            var settings = app.Shown;
            app.Run("tap buttonBack");
            app.WaitFor(p => p.StartsWith("StoragesPage"));
            app.Run("tap buttonBack");
            app.WaitFor(p => p.StartsWith("MainPage"));
            WaitForCollected(10, storages, settings);
        }

        [Fact]
        public void StorageOneSettingsStayOnStorageOne()
        {
            var app = AppSession.Connected();
            app.Run("tap buttonStorage1");
            app.WaitFor(p => p.StartsWith("StoragesPage"));

            // frameLeft holds storage 1, whose 123.0 fan hours confirm that its own values are
            // shown.
            app.Run("tap frameLeft");
            var page = app.WaitFor(p => p.StartsWith("StorageSettingsPage") && Element(p, "labelFanHours") == "Label \"123.0\" text #0000C0");
            Assert.StartsWith("Label \"1\"", Element(page, "labelStorageNumber"));
            Assert.Equal("Button \"Auto\" text #0000C0", Element(page, "buttonOpModeCentre"));
            app.Run("tap buttonBack");

            app.WaitFor(p => p.StartsWith("StoragesPage"));
            // Nothing addressed to storage 2 may be sent while storage 1's settings are open and
            // closed.
            Assert.DoesNotContain(app.Sent, line => line.Contains("S2"));
        }

        [Fact]
        public void AlarmAndTestOverrideActiveModes()
        {
            var app = AppSession.Connected(status => status["alrmF"] = 1);

            app.Run("tap buttonStorage1");
            var page = app.WaitFor(p => p.StartsWith("StoragesPage"));
            // An active alarm replaces the storage's own mode text with a red "Alarm", and the
            // test flag does the same with "Test".
            Assert.Equal("Label \"Alarm\" text #FF0000", Element(page, "labelStorage1Mode"));

            app.EditStatus(status => { status["alrmF"] = 0; status["tstF"] = 1; });
            app.WaitFor(p => Element(p, "labelStorage1Mode") == "Label \"Test\" text #FF0000");
        }

        [Fact]
        public void StorageSettingsShowsValuesAndSendsZeroModeAndStartDelay()
        {
            var app = StorageThreeSettings();
            var page = app.Page;
            // The mode list shows the neighbours of the current mode in grey and the current mode
            // in blue in the centre.
            Assert.Equal("Label \"Auto Protect\" text #808080", Element(page, "labelOpModeTop"));
            Assert.Equal("Button \"Continuous\" text #0000C0", Element(page, "buttonOpModeCentre"));
            Assert.Equal("Label \"Set Point Drying\" text #808080", Element(page, "labelOpModeBottom"));
            Assert.Equal("Label \"10 litre/s/t\" text #0000C0", Element(page, "labelDryingFlowRate"));
            Assert.Equal("Label \"4 litre/s/t\" text #0000C0", Element(page, "labelCoolingFlowRate"));
            Assert.Equal("Label \"85%\" text #0000C0", Element(page, "labelRHOverride"));
            Assert.Equal("Label \"12\" text #0000C0", Element(page, "labelStartDelay"));

            // Next only browses: Set Point Drying moves to the centre in grey and is not yet
            // chosen.
            app.Run("tap buttonModeNext");
            // The browsed mode stays in the centre while the page polls the status.
            System.Threading.Thread.Sleep(1500);
            Assert.Equal("Button \"Set Point Drying\" text #808080", Element(app.Page, "buttonOpModeCentre"));
            // Zeroing fan hours is sent at once, without ",save".
            app.Run("tap buttonZeroFanHours");
            app.WaitForSent("status,1,S3;zerofan");
            // Tapping the browsed centre mode chooses it, which raises a fan-capacity warning;
            // accepting sends Set Point Drying as mode 6.
            app.Run("tap buttonOpModeCentre");
            app.WaitForOutput("alert: Warning! | Insufficient fan capacity, making the drying set point too low");
            app.Run("accept");
            app.WaitForSent("status,1,S3;mode;6");
            app.Run("tap buttonSDUp");
            app.Run("tap buttonBack");

            // The start delay goes from 12 to 13 and is sent only when leaving, together with
            // ",save".
            app.WaitForSent("status,1,S3;startdelay;13,save");
            app.WaitFor(p => p.StartsWith("StoragesPage"));
        }

        [Fact]
        public void SettingsNameLabelOpensNamePageThatSendsCleanedName()
        {
            var app = StorageThreeSettings();

            app.Run("tap labelStorageName");
            Assert.Equal("Entry \"Shed A\" background #FFFFFF", Element(app.WaitFor(p => p.StartsWith("StorageNamePage")), "TextEntry"));
            // The typed name "Bay;1,North" becomes "Bay:1.Nort": ';' turns into ':', ',' into '.',
            // and the result is cut to 10 characters.
            app.Run("type TextEntry Bay;1,North", "tap buttonBack");

            app.WaitForSent("status,1,S3;name;Bay:1.Nort,save");
        }

        [Fact]
        public void SetPointDryingSendsChangedCutoff()
        {
            var app = StorageThreeSettings();

            app.Run("tap buttonSPDrying");
            Assert.StartsWith("Label \"62%\" ", Element(app.WaitFor(p => p.StartsWith("SetPointDryingPage")), "labelDryingSP"));
            // One Up step raises the 62% cutoff to 63, which is sent on Back.
            app.Run("tap buttonUp", "tap buttonBack");

            app.WaitForSent("status,1,S3;spdryRH;63,save");
        }

        [Fact]
        public void DifferentialDryingSendsGrainMoistureAndWeight()
        {
            var app = StorageThreeSettings();

            app.Run("tap buttonDiffDrying");
            // The wait also needs the start weight of 200, so the page is checked only after it
            // has read the storage's values.
            var page = app.WaitFor(p => p.StartsWith("DiffDryingPage") && Element(p, "labelStartWeight")?.Contains("\"200\"") == true);
            Assert.Equal("Label \"Barley\" text #808080", Element(page, "labelGrainTop"));
            Assert.Equal("Button \"Oats\" text #0000C0", Element(page, "buttonGrainCentre"));
            Assert.Equal("Label \"Canola\" text #808080", Element(page, "labelGrainBottom"));
            Assert.Equal("Label \"16.2 % WB\" text #0000C0", Element(page, "labelEstMoisture"));
            Assert.Equal("Label \"21.4 °C\" text #0000C0", Element(page, "labelExitTemp"));

            // Swiping up brings Canola to the centre, and tapping it chooses it; the moisture and
            // weight each take one Up step, the weight going from 200 to 210.
            app.Run("swipe frameGrainType up", "tap buttonGrainCentre", "tap buttonStartMoistureUp", "tap buttonStartWeightUp");
            Assert.Equal("Label \"Wheat\" text #808080", Element(app.Page, "labelGrainBottom"));
            var differential = app.Shown;
            app.Run("tap buttonBack");

            // All four differential values go out in one line, with the unchanged target moisture
            // included, followed by ",save".
            app.WaitForSent("status,1,S3;grain;Canola,S3;startM;19.0,S3;targetM;14.0,S3;startW;210,save");
            app.WaitFor(p => p.StartsWith("StorageSettingsPage"));
            WaitForCollected(10, differential);
        }

        [Fact]
        public void OverviewShowsEightTilesAPageAndOpensActiveOnes()
        {
            var app = AppSession.Connected();
            app.Run("tap buttonTools");
            app.WaitFor(p => p.StartsWith("ToolsPage"));

            app.Run("tap buttonOverview");
            var page = app.WaitFor(p => p.StartsWith("OverviewPage"));
            // Active tiles are lavender and inactive ones grey; storage names and numbers are
            // blue, while modes and hours are black.
            Assert.Equal("Frame background #E6E6FA", Element(page, "Frame1"));
            Assert.Equal("Label \"North Bin\" text #0000C0", Element(page, "labelStorageName1"));
            Assert.Equal("Label \"Auto\" text #000000", Element(page, "labelStorageMode2"));
            Assert.Equal("Label \"123.0\" text #000000", Element(page, "labelStorageHours1"));

            app.Run("tap buttonNext");
            page = app.Page;
            // Tiles come eight to a page, so the second page starts at storage 9 and its third
            // tile is storage 11, which is inactive.
            Assert.Equal("Label \"9\" text #0000C0", Element(page, "labelStorageNumber1"));
            Assert.Equal("Frame background #C0C0C0", Element(page, "Frame3"));
            Assert.Equal("Label \"Inactivated\" text #000000", Element(page, "labelStorageMode3"));
            app.Run("tap buttonNext");
            // With ten active storages there are only two pages, and Next from the second wraps to
            // storage 1.
            Assert.Equal("Label \"1\" text #0000C0", Element(app.Page, "labelStorageNumber1"));
            // Back on the second page, tapping inactive Frame3 stays on the overview, while Frame2
            // (storage 10) opens that storage's settings.
            app.Run("tap buttonPrevious", "tap Frame3");
            Assert.StartsWith("OverviewPage", app.Page);

            app.Run("tap Frame2");
            app.WaitFor(p => p.StartsWith("StorageSettingsPage") && Element(p, "labelStorageNumber").StartsWith("Label \"10\""));
        }
    
        [Theory]
        [InlineData(4, 2, "Continuous", true, true)]
        [InlineData(10, 0, "Set Point Drying", false, true)]
        [InlineData(10, 2, "Differential Drying", false, false)]
        public void FlowRateAndDiffDLimitModesAndDryingButtons(int flowRate, int diffD, string lastMode, bool setPointDisabled, bool differentialDisabled)
        {
            // Storage 3 is the third entry of strStat; its drying flow rate and the DiffD value
            // decide how far down the mode list may go.
            var app = StorageThreeSettings(status =>
            {
                status["DiffD"] = diffD;
                status["strStat"][2]["flwRtD"] = flowRate;
                status["strStat"][2]["mdeStr"] = lastMode;
            });

            var page = app.WaitFor(p => Element(p, "buttonOpModeCentre") == $"Button \"{lastMode}\" text #0000C0");
            // With the reported mode last in the allowed list, Next is disabled.
            Assert.True(Disabled(page, "buttonModeNext"));
            // A swipe past the last mode keeps it in the centre.
            app.Run("swipe frameMode up");
            System.Threading.Thread.Sleep(600);
            Assert.Equal($"Button \"{lastMode}\" text #0000C0", Element(app.Page, "buttonOpModeCentre"));
            // A 4 litre/s/t flow rate stops at Continuous and disables both drying buttons, a
            // DiffD of 0 stops at Set Point Drying and disables Differential Drying, and a flow of
            // 10 with a DiffD of 2 allows every mode.
            Assert.Equal(setPointDisabled, Disabled(page, "buttonSPDrying"));
            Assert.Equal(differentialDisabled, Disabled(page, "buttonDiffDrying"));
        }

        [Fact]
        public void CentreTapOnSelectedAutoSendsPause()
        {
            var app = StorageThreeSettings(status => status["strStat"][2]["mdeStr"] = "Auto");

            app.WaitFor(p => Element(p, "buttonOpModeCentre") == "Button \"Auto\" text #0000C0");
            // Tapping the centre while it shows the storage's own Auto mode pauses it instead of
            // choosing a mode again.
            app.Run("tap buttonOpModeCentre");

            app.WaitForSent("status,1,S3;pause", 1);
            Assert.DoesNotContain(app.Sent, line => line.Contains(";mode;"));
        }

        [Fact]
        public void DeclinedDifferentialDryingSendsTheReportedModeAgain()
        {
            var app = StorageThreeSettings();

            // Two Next steps from Continuous browse to Differential Drying, whose choice raises
            // the risk warning.
            app.Run("tap buttonModeNext", "tap buttonModeNext", "tap buttonOpModeCentre");
            app.WaitForOutput("alert: Warning! | Insufficient fan capacity, or unfavourable climate conditions may result in spoiled grain! [Accept Risk/Decline]");
            app.Run("cancel");

            // Declining sends the reported Continuous mode as 5, and the browsed mode 7 is never
            // sent.
            app.WaitForSent("status,1,S3;mode;5");
            Assert.DoesNotContain(app.Sent, line => line.Contains(";mode;7"));
        }

        [Theory]
        [InlineData(60, "buttonSDUp", 60)]
        [InlineData(5, "buttonSDDown", 5)]
        public void StartDelayStaysWithinFiveToSixty(int stored, string button, int sent)
        {
            // Start delay is held between 5 and 60; a step past either end sends the stored value
            // unchanged, still with ",save".
            var app = StorageThreeSettings(status => status["strStat"][2]["strtD"] = stored);

            app.Run("tap " + button, "tap buttonBack");

            app.WaitForSent($"status,1,S3;startdelay;{sent},save");
        }

        [Theory]
        [InlineData(75, "buttonUp")]
        [InlineData(30, "buttonDown")]
        public void SetPointStaysWithinLimitsAndUnchangedSendsNothing(int stored, string button)
        {
            // The drying set point stays within 30 to 75%, so two taps past the limit leave the
            // label unchanged, and Back then sends no spdryRH line.
            var app = StorageThreeSettings(status => status["strStat"][2]["RHSP"] = stored);
            app.Run("tap buttonSPDrying");
            app.WaitFor(p => p.StartsWith("SetPointDryingPage"));

            app.Run("tap " + button, "tap " + button);
            Assert.StartsWith($"Label \"{stored}%\"", Element(app.Page, "labelDryingSP"));
            app.Run("tap buttonBack");

            app.WaitFor(p => p.StartsWith("StorageSettingsPage"));
            Assert.DoesNotContain(app.Sent, line => line.Contains("spdryRH"));
        }

        /// <summary>
        /// Opens the differential drying page for storage 3 after applying the given status
        /// changes.
        /// </summary>
        static AppSession DifferentialDrying(System.Action<Newtonsoft.Json.Linq.JObject> status)
        {
            var app = StorageThreeSettings(status);
            app.Run("tap buttonDiffDrying");
            app.WaitFor(p => p.StartsWith("DiffDryingPage"));
            return app;
        }

        [Fact]
        public void MoisturesStayOnePointApart()
        {
            var app = DifferentialDrying(status =>
            {
                status["strStat"][2]["strtM"] = 15.0;
                status["strStat"][2]["tgtM"] = 14.0;
            });

            // With start 15.0 and target 14.0, already one point apart, raising the target and
            // lowering the start are both refused.
            app.Run("tap buttonTargetMoistureUp", "tap buttonStartMoistureDown");

            var page = app.Page;
            Assert.StartsWith("Label \"15.0%\"", Element(page, "labelEstStartMoisture"));
            Assert.StartsWith("Label \"14.0%\"", Element(page, "labelTargetMoisture"));
        }

        [Theory]
        [InlineData(1000, "buttonStartWeightDown", 900)]
        [InlineData(950, "buttonStartWeightUp", 1000)]
        [InlineData(120, "buttonStartWeightUp", 130)]
        [InlineData(50, "buttonStartWeightDown", 45)]
        [InlineData(20, "buttonStartWeightDown", 20)]
        public void StartWeightStepsGrowWithWeight(int stored, string button, int shown)
        {
            // The step depends on the weight: 1000 goes down by 100, 950 goes up to 1000, 120 goes
            // up by 10, 50 goes down by 5, and 20 does not go lower.
            var app = DifferentialDrying(status => status["strStat"][2]["strtW"] = stored);

            app.Run("tap " + button);

            Assert.StartsWith($"Label \"{shown}\"", Element(app.Page, "labelStartWeight"));
        }
    }
}

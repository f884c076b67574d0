/*
 * Shows and edits one storage's settings on a controller reached over Bluetooth: its operating
 * mode, its start delay and fan zeroing, with links to the name and drying pages. The constructor
 * sets how many modes this storage may use and starts RefreshLoop, which every 500 ms reloads the
 * start delay and the reported mode from the shared app.cStatus until the user changes something.
 * The mode Back and Next buttons only move a focus index, and tapping the mode label commits it
 * through SetControlMode. Commands are text lines of the form "status,1,S<n>;...", most of them
 * sent twice 100 ms apart. The start delay is written back only when leaving through
 * BackButtonClicked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Internals;


namespace GS7000
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StorageSettingsPage : ContentPage
    {
        App app = (App)Application.Current;

        /// <summary>
        /// Zero-based index into app.cStatus.strStat; commands address the storage as stID + 1, so
        /// index 0 is sent as S1.
        /// </summary>
        int stID;
        /// <summary>
        /// Set once the user edits anything, or for storage 0 after the first status request. While
        /// it is set, RefreshLoop stops overwriting the page's values from status, and
        /// BackButtonClicked sends the start delay with a save.
        /// </summary>
        bool changeFlag = false;
        /// <summary>
        /// Start delay shown in labelStartDelay; the Up and Down buttons step it by one within 5 to
        /// 60.
        /// </summary>
        int startDelay;
        bool autoPausedFlag = false;
        /// <summary>
        /// Set by the Back and Next buttons so that RefreshLoop leaves modeFocusIndex where the
        /// user put it.
        /// </summary>
        bool modeBrowsedFlag = false;
        /// <summary>
        /// modeSelectedIndex is the mode reported or being sent; modeFocusIndex is the one the user
        /// is browsing.
        /// </summary>
        int modeSelectedIndex;
        int modeFocusIndex;
        /// <summary>
        /// Each position is the mode number sent in the ;mode; command and is matched against the
        /// reported mode text; entries 6 and 7 are reachable only when maxModeIndex allows them.
        /// </summary>
        string[] modeString = new string[] { "Off", "Auto", "Auto Continuous", "Auto Purge", "Auto Protect", "Continuous", "Set Point Drying", "Differential Drying", };
        int modeFL;
        int modeFU;

        public StorageSettingsPage(int storageID)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            stID = storageID;
            startDelay = app.cStatus.strStat[stID].strtD;

            // A flwRtD below 8 allows only modes 0 to 5 and disables both drying pages. Otherwise
            // set point drying is allowed, and differential drying is allowed too when
            // app.cStatus.DiffD is non-zero.
            if (app.cStatus.strStat[stID].flwRtD < 8)
            {
                maxModeIndex = 5;
                buttonSPDrying.IsEnabled = false;
                buttonDiffDrying.IsEnabled = false;
            }
            else
            {
                buttonSPDrying.IsEnabled = true;

                if (app.cStatus.DiffD == 0)
                {
                    buttonDiffDrying.IsEnabled = false;
                    maxModeIndex = 6;
                }
                else
                {
                    buttonDiffDrying.IsEnabled = true;
                    maxModeIndex = 7;
                }
            }

            // Looked up once maxModeIndex is set for this storage, so that modes 6 and 7 are found.
            modeSelectedIndex = GetModeIndexFromString(app.cStatus.strStat[stID].mdeStr);
            modeFocusIndex = modeSelectedIndex;

            // The Back and Next buttons are disabled at either end of the range, and the stepping
            // handlers (also run by swipes) stop there, so focus stays within 0..maxModeIndex.
            if (modeFocusIndex == 0)
            {
                buttonModeBack.IsEnabled = false;
            }
            else
            {
                buttonModeBack.IsEnabled = true;
            }

            if (modeFocusIndex == maxModeIndex)
            {
                buttonModeNext.IsEnabled = false;
            }
            else
            {
                buttonModeNext.IsEnabled = true;
            }

            RefreshLoop();
            DisplayLoop();
        }

        /// <summary>
        /// Maps reported mode text to its modeString index and records whether the text contains
        /// Auto(Paused). Text from the first '(' onward is dropped, so "Auto(Paused)" matches
        /// "Auto" and gives 1. Text not found within 0..maxModeIndex gives 0, so "Set Point Drying"
        /// reads as Off when maxModeIndex is 5.
        /// </summary>
        int GetModeIndexFromString(string s)
        {
            if(s.Contains("Auto(Paused)")) { autoPausedFlag = true; }
            else { autoPausedFlag = false; }

            int delimiterInd = s.IndexOf('(');
            if (delimiterInd != -1) { s = s.Remove(delimiterInd); }

            for(int m=0; m<=maxModeIndex; m++)
            {
                if(s == modeString[m]) { return m; }
            }

            return 0;
        }

        // Deal with continuous update, until the page has been popped.
        async void RefreshLoop()
        {
            // Parent is checked only after each 500 ms wait, so the body runs at least once and
            // the loop stops at the first check after the page is removed.
            do
            {
                if (!changeFlag)
                {
                    // For storage 0, a single status request is sent and changeFlag is then set,
                    // which keeps this whole block from running again while the page is open.
                    if (stID == 0)
                    {
                        string instructString = "status,1,S" + (stID + 1).ToString("D") + "\r\n";
                        await BlueInterface.SendString(instructString, app.btSocket);
                        changeFlag = true;
                    }
                    else
                    {
                        if (startDelay != app.cStatus.strStat[stID].strtD)
                        {
                            startDelay = app.cStatus.strStat[stID].strtD;
                        }

                        modeSelectedIndex = GetModeIndexFromString(app.cStatus.strStat[stID].mdeStr);
                        // The focus follows the reported mode until the user browses the modes.
                        if (!modeBrowsedFlag)
                            modeFocusIndex = modeSelectedIndex;

                        // Same end-of-range rule as in the constructor, applied again because the
                        // focus may have followed a new reported mode.
                        if (modeFocusIndex == 0)
                        {
                            buttonModeBack.IsEnabled = false;
                        }
                        else
                        {
                            buttonModeBack.IsEnabled = true;
                        }

                        if (modeFocusIndex == maxModeIndex)
                        {
                            buttonModeNext.IsEnabled = false;
                        }
                        else
                        {
                            buttonModeNext.IsEnabled = true;
                        }
                    }
                }

                await Task.Delay(500);
            } while (Parent != null);
        }

        async void LabelOpModeCentreTapped(object sender, EventArgs args)
        {
            // When Auto is both selected and focused, a tap sends a pause command instead of
            // resending mode 1. Any other case commits the browsed mode; for example, focus 5
            // sends mode 5.
            if(modeSelectedIndex == 1 & modeFocusIndex == 1)
            {
                string outputMessage = "status,1,S" + (stID + 1).ToString("D") + ";pause" + "\r\n";
                await BlueInterface.SendString(outputMessage, app.btSocket);

                return;
            }

            modeSelectedIndex = modeFocusIndex;
            changeFlag = true;
            await SetControlMode();
        }

        /// <summary>
        /// Sends modeSelectedIndex as the storage's mode, twice and 100 ms apart. Modes 7 and 6
        /// first need the user to accept a warning; declining resets both indexes to the reported
        /// mode, which is then what gets sent.
        /// </summary>
        async Task SetControlMode()
        {
            if (modeSelectedIndex == 7)
            {
                string warningString =
                    "Insufficient fan capacity, or unfavourable climate conditions may result in spoiled grain!";

                bool isConfirmed = await DisplayAlert("Warning!", warningString, "Accept Risk", "Decline");

                if (isConfirmed) { modeSelectedIndex = 7; }
                else
                {
                    modeSelectedIndex = GetModeIndexFromString(app.cStatus.strStat[stID].mdeStr);
                    modeFocusIndex = modeSelectedIndex;
                }
            }

            if (modeSelectedIndex == 6)
            {
                string warningString =
                    "Insufficient fan capacity, making the drying set point too low or unfavourable climate conditions may result in spoiled grain!";

                bool isConfirmed = await DisplayAlert("Warning!", warningString, "Accept Risk", "Decline");

                if (isConfirmed) { modeSelectedIndex = 6; }
                else
                {
                    modeSelectedIndex = GetModeIndexFromString(app.cStatus.strStat[stID].mdeStr);
                    modeFocusIndex = modeSelectedIndex;
                }
            }

            string outputMessage = "status,1,S" + (stID + 1).ToString("D") + ";mode;" + modeSelectedIndex.ToString("D") + "\r\n";
            await BlueInterface.SendString(outputMessage, app.btSocket);
            await Task.Delay(100);
            await BlueInterface.SendString(outputMessage, app.btSocket);
        }

        async void labelStorageNameTapped(object sender, EventArgs args)
        {
            await Navigation.PushAsync(new StorageNamePage(stID));
        }

        /// <summary>
        /// Steps the focus toward maxModeIndex without passing it. For example, with maxModeIndex
        /// 5, focus 4 becomes 5 and Next is disabled, while focus 2 becomes 3 and Back is enabled.
        /// </summary>
        void ModeNextButtonClicked(object sender, EventArgs args)
        {
            modeBrowsedFlag = true;
            if (modeFocusIndex >= maxModeIndex - 1)
            {
                buttonModeNext.IsEnabled = false;
                modeFocusIndex = maxModeIndex;
            }
            else
            {
                modeFocusIndex++;
                buttonModeBack.IsEnabled = true;
            }
        }

        /// <summary>
        /// Mirrors ModeNextButtonClicked: a focus of 1 or below becomes 0 and disables Back;
        /// otherwise the focus drops by one and Next is enabled.
        /// </summary>
        void ModeBackButtonClicked(object sender, EventArgs args)
        {
            modeBrowsedFlag = true;
            if (modeFocusIndex <= 1)
            {
                buttonModeBack.IsEnabled = false;
                modeFocusIndex = 0;
            }
            else
            {
                modeFocusIndex--;
                buttonModeNext.IsEnabled = true;
            }
        }

        async void SPDryingButtonClicked(object sender, EventArgs args)
        {
            await Navigation.PushAsync(new SetPointDryingPage(stID));
        }

        async void DiffDryingButtonClicked(object sender, EventArgs args)
        {
            await Navigation.PushAsync(new DiffDryingPage(stID));
        }

        void UpButtonClicked(object sender, EventArgs args)
        {
            changeFlag = true;
            // Capped at 60; a value already above 60 from status is left unchanged.
            if (startDelay < 60)
            {
                startDelay++;
            }
            labelStartDelay.Text = string.Format("{0:D}", startDelay);
        }

        void DownButtonClicked(object sender, EventArgs args)
        {
            changeFlag = true;
            // Floor of 5; each press still sets changeFlag and so causes a save on exit.
            if (startDelay > 5)
            {
                startDelay--;
            }
            labelStartDelay.Text = string.Format("{0:D}", startDelay);
        }

        /// <summary>
        /// Sends the zerofan command for this storage twice, 100 ms apart; setting changeFlag also
        /// means the start delay is saved on exit.
        /// </summary>
        async void ZeroButtonClicked(object sender, EventArgs args)
        {
            changeFlag = true;

            string outputMessage = "status,1,S" + (stID + 1).ToString("D") + ";zerofan";

            outputMessage += "\r\n";

            await BlueInterface.SendString(outputMessage, app.btSocket);
            await Task.Delay(100);
            await BlueInterface.SendString(outputMessage, app.btSocket);
        }

        async void BackButtonClicked(object sender, EventArgs args)
        {
            // Only an edited page writes back: the start delay is sent with save, twice, before
            // the page is popped, and RefreshLoop ends once the page's Parent is cleared.
            if (changeFlag)
            {
                string outputMessage = "status,1,S" + (stID + 1).ToString("D") + ";startdelay;" + startDelay.ToString("D") + ",save" + "\r\n";
                await BlueInterface.SendString(outputMessage, app.btSocket);
                await Task.Delay(100);
                await BlueInterface.SendString(outputMessage, app.btSocket);
            }

            await Navigation.PopAsync();
        }
    }
}

using System;

using Xamarin.Forms;
using Xamarin.Essentials;
using System.Threading.Tasks;

namespace GS7000
{
    public partial class StorageSettingsPage : ContentPage
    {
        /// <summary>
        /// Highest valid index into modeString. The wrap-around of the mode list and the blanking
        /// of the top and bottom labels both depend on this value.
        /// </summary>
        private static int maxModeIndex = 5;

        private async void DisplayLoop ()
        {
            // Re-reads the app's status on every pass, so changes made elsewhere appear without an
            // explicit refresh, until the page has been popped.
            do {
                // Gain access to the app object for settings.
                app = (App) Xamarin.Forms.Application.Current;

                // Find the mode through string comparison.
                modeSelectedIndex = GetModeIndexFromString (app.cStatus.strStat [stID].mdeStr);

                // Calculate 3 adjacent mode values to choose from.
                modeFU = modeFocusIndex + 1;
                // Wraps upward: with maxModeIndex 5, a focus of 5 gives modeFU 0.
                if (modeFU > maxModeIndex)
                    modeFU = 0;
                modeFL = modeFocusIndex - 1;
                // Wraps downward: a focus of 0 gives modeFL 5, so the neighbours of index 0 are 5
                // and 1.
                if (modeFL < 0)
                    modeFL = maxModeIndex;

                // Show the adjacent ones but in a way got fixed length strings.
                if (modeFL == maxModeIndex)
                    labelOpModeTop.Text = "";
                else if (modeFL == modeSelectedIndex) {
                    // The selected mode is shown red as "Auto(Paused)" when paused, otherwise
                    // blue. Non-selected modes are grey.
                    if (autoPausedFlag) {
                        labelOpModeTop.TextColor = Color.FromRgb (192, 0, 0);
                        labelOpModeTop.Text = "Auto(Paused)";
                    }
                    else {
                        labelOpModeTop.TextColor = Color.FromRgb (0, 0, 192);
                        labelOpModeTop.Text = modeString [modeFL];
                    }
                }
                else {
                    labelOpModeTop.TextColor = Color.Gray;
                    labelOpModeTop.Text = modeString [modeFL];
                }

                if (modeFocusIndex == modeSelectedIndex) {
                    if (autoPausedFlag) {
                        buttonOpModeCentre.TextColor = Color.FromRgb (192, 0, 0);
                        buttonOpModeCentre.Text = "Auto(Paused)";
                    }
                    else {
                        buttonOpModeCentre.TextColor = Color.FromRgb (0, 0, 192);
                        buttonOpModeCentre.Text = modeString [modeFocusIndex];
                    }
                }
                else {
                    buttonOpModeCentre.TextColor = Color.Gray;
                    buttonOpModeCentre.Text = modeString [modeFocusIndex];
                }

                // A bottom neighbour of 0 means the focus is on the last mode, so the label is
                // left blank rather than wrapping round.
                if (modeFU == 0)
                    labelOpModeBottom.Text = "";
                else if (modeFU == modeSelectedIndex) {
                    if (autoPausedFlag) {
                        labelOpModeBottom.TextColor = Color.FromRgb (192, 0, 0);
                        labelOpModeBottom.Text = "Auto(Paused)";
                    }
                    else {
                        labelOpModeBottom.TextColor = Color.FromRgb (0, 0, 192);
                        labelOpModeBottom.Text = modeString [modeFU];
                    }
                }
                else {
                    labelOpModeBottom.TextColor = Color.Gray;
                    labelOpModeBottom.Text = modeString [modeFU];
                }

                // Show the storage number.
                labelStorageNumber.Text = app.cStatus.strStat [stID].num.ToString ();
                labelStorageName.Text = app.cStatus.strStat [stID].name;
                // The D format needs an integral value, so these fields must hold integers or
                // Format throws a FormatException.
                labelDryingFlowRate.Text = string.Format ("{0:D} litre/s/t", app.cStatus.strStat [stID].flwRtD);
                labelCoolingFlowRate.Text = string.Format ("{0:D} litre/s/t", app.cStatus.strStat [stID].flwRtC);
                labelRHOverride.Text = string.Format ("{0:D}%", app.cStatus.RHOver);
                labelFanHours.Text = app.cStatus.strStat [stID].fanHStr;

                //--------------------------------------------------------------------------------------------------
                labelStartDelay.Text = string.Format ("{0:D}", startDelay);

                // Yields to the UI thread between passes, so the page refreshes about four times a
                // second. Popping the page ends the loop.
                await Task.Delay (250);
            } while (Parent != null);
        }

    } // --- End of StorageSettingsPage Class
} // --- End of name space.

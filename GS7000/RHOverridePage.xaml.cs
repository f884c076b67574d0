using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GS7000
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RHOverridePage : ContentPage
    {
        /// <summary>
        /// Holds the pending set point in percent; it reaches the controller only through
        /// BackButtonClicked.
        /// </summary>
        private int RHOverride;
        private int RHOverrideMinimum;

        private App app = (App)App.Current;

        public RHOverridePage()
        {
            InitializeComponent();

            // Set the page to use my custom navigation bar
            NavigationPage.SetHasNavigationBar(this, false);

            // Set the local variable RHOverride to the current RH Override Value.
            RHOverride = app.cStatus.RHOver;

            // Update the display box to show it's current value in %.
            labelRHOverride.Text = RHOverride + "%";

            // Set the local variable RHOverrideMinimum to the current control's
            // RH Override Minimum
            RHOverrideMinimum = app.cStatus.RHOverMin;
        }

        /// <summary>
        /// The cap of 95 applies only to changes made here; a starting value already above 95 is
        /// shown and kept unchanged.
        /// </summary>
        private void UpButtonClicked(Object sender, EventArgs args)
        {
            // Increment the value stored in the local variabel RHOverride
            // up to a maximum of 95%.
            if (RHOverride < 95)
            {
                RHOverride++;
            }

            // Update the displayed value to reflect the new incremented value.
            labelRHOverride.Text = RHOverride + "%";
        }

        /// <summary>
        /// The lower limit is read from the controller at construction and is never bounded here
        /// against 95; if RHOverMin were above 95, only this button would move the value and only
        /// down to that minimum.
        /// </summary>
        private void DownButtonClicked(Object sender, EventArgs args)
        {
            // Decrement the value stored in the local variable RHOverride
            // down to the control's minimum RH Override value.
            if (RHOverride > RHOverrideMinimum)
            {
                RHOverride--;
            }

            // Update the displayed value to reflect the new decremented value.
            labelRHOverride.Text = RHOverride + "%";
        }

        private async void BackButtonClicked(Object sender, EventArgs args)
        {
            // Check if the local variable RHOverride is different from the current value.
            
            // If it's the same do nothing.

            if (RHOverride != app.cStatus.RHOver)
            {
                // If it's different, let the control know through the Bluetooth interface
                // by sending a string with the message for the control to set the value
                // of RH Override to the new RHOverride value.
                string outputMessage = $"status,1,G;rhoverride;{RHOverride},save\r\n";

                // Nothing is sent unless the value differs from app.cStatus.RHOver when Back is
                // pressed, so stepping up and back down to the starting value sends no message.
                // The message carries the set point as a plain integer, for example 87 gives
                // "status,1,G;rhoverride;87,save\r\n".
                await BlueInterface.SendString(outputMessage, app.btSocket);

                // I'm in the habit of sending a message twice, sometimes
                // the BlueTooth link hasn't established it's connection in
                // the first attempt. This solves the problem.
                await Task.Delay(100);

                // The identical message is sent twice, 100 ms apart, so the controller receives
                // the new set point twice.
                await BlueInterface.SendString(outputMessage, app.btSocket);
            }

            // Pop the page off the stack to return to the previous page.
            await Navigation.PopAsync();
        }

    }
}

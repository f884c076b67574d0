/*
 * Shows a test-control page whose button label follows the app's cStatus.tstF flag, polled every
 * 500 ms by a loop that runs until the page loses its parent. While tstF is 1 the label reads
 * "Stop Test" and flashes; otherwise it reads "Start Test" in blue. The button sends one fixed
 * command over app.btSocket, and the back button pops the page.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;
using System.Threading.Tasks;

namespace GS7000
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TestModePage : ContentPage
    {
        App app = (App)Application.Current;
        /// <summary>
        /// Flash phase; flipped on each poll while tstF is 1, so the text alternates red and blue
        /// every 500 ms.
        /// </summary>
        bool colourState;

        public TestModePage()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this,false);

            // Deliberately not awaited: the polling loop runs on the UI thread for the page's
            // lifetime and ends once the page has been popped.
            RefreshLoop();
        }

        private async void RefreshLoop()
        {
            do
            {
                app = (App)Application.Current;
                if (app.cStatus.tstF == 1)
                {
                    buttonControl.Text = "Stop Test";
                    if(colourState)
                    {
                        buttonControl.TextColor = Color.FromRgb(192,0,0);
                        colourState = false;
                    }
                    else
                    {
                        buttonControl.TextColor = Color.FromRgb(0, 0, 192);
                        colourState=true;
                    }
                }
                else
                {
                    buttonControl.TextColor = Color.FromRgb(0, 0, 192);
                  buttonControl.Text = "Start Test";
                }
                await Task.Delay(500);
            } while (Parent != null);
        }

        async void ControlButtonClicked(object sender, EventArgs args)
            {
                // The same string is sent whichever label is showing, and the label changes only
                // when a later poll sees tstF change.
                await BlueInterface.SendString("status,1,G;test\r\n", app.btSocket);

            }

            async void BackButtonClicked(object sender, EventArgs args)
            {
                await Navigation.PopAsync();
            }

        }
    }

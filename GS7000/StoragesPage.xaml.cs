/*
 * Shows three consecutive storages from the app's shared status array, starting at an index the
 * caller passes in. A polling loop started in the constructor reads the three entries every half
 * second. Each pass it rewrites the number, name, mode and hours labels, but changes a storage's
 * fan text and image only when its active/relay pair differs from the previous pass. The Previous
 * and Next buttons move the start index in steps of three and wrap around using OutputCount.
 * Tapping a storage opens its settings page for the matching index.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GS7000
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StoragesPage : ContentPage
    {
        App app = (App)Application.Current;
        /// <summary>
        /// Index of the first of the three storages shown; RefreshLoop reads it and the next two
        /// indices on every pass, so a Previous or Next click shows up on the following pass.
        /// </summary>
        int storCountOffset;
        StorageStatus str1;
        StorageStatus str2;
        StorageStatus str3;
        /// <summary>
        /// Start at 255, outside the 0–3 that flags of 0 or 1 produce, so the first pass always
        /// counts as a change and sets each fan label and image.
        /// </summary>
        int currentStateVal1 = 255;
        int currentStateVal2 = 255;
        int currentStateVal3 = 255;
        /// <summary>
        /// Each pass overwrites these with the last current values before computing new ones, so on
        /// the first pass they become 255.
        /// </summary>
        int prevStateVal1 = 254;
        int prevStateVal2 = 254;
        int prevStateVal3 = 254;

        public StoragesPage(int storBase)
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);

            storCountOffset = storBase;
            // Not awaited, so the constructor returns at once. Each pass repeats after the 500 ms
            // delay, until the page has been popped.
            RefreshLoop();
        }
        async void RefreshLoop()
        {
            do
            {
                // Read again each pass, together with the three entries, so changes to the shared
                // status and to the offset are picked up.
                app = (App)Application.Current;
                str1 = app.cStatus.strStat[storCountOffset];
                str2 = app.cStatus.strStat[storCountOffset+1];
                str3 = app.cStatus.strStat[storCountOffset+2];

                prevStateVal1 = currentStateVal1;
                prevStateVal2 = currentStateVal2;
                prevStateVal3 = currentStateVal3;

                // Packs both flags into one number for change detection, e.g. actvF 1 and rlyF 0
                // give 2, while actvF 1 and rlyF 1 give 3.
                currentStateVal1 = str1.actvF * 2 + str1.rlyF;
                currentStateVal2 = str2.actvF * 2 + str2.rlyF;
                currentStateVal3 = str3.actvF * 2 + str3.rlyF;

                labelStorage1Number.Text = str1.num.ToString();
                labelStorage2Number.Text = str2.num.ToString();
                labelStorage3Number.Text = str3.num.ToString();

                labelStorage1Name.Text = str1.name;
                labelStorage2Name.Text = str2.name;
                labelStorage3Name.Text = str3.name;

                // Alarm and test come from controller-wide flags, so while alrmF is 1 every active
                // storage shows Alarm, and alarm takes priority over test; an inactive storage
                // shows "Inactivated" and bare hours whatever those flags say.
                if (str1.actvF == 1)
                {
                    labelStorage1FanHours.Text = "Hours: " + str1.fanHStr;
                    if (app.cStatus.alrmF == 1)
                    {
                        labelStorage1Mode.Text = "Alarm";
                        labelStorage1Mode.TextColor = Color.Red;

                    }
                    else if (app.cStatus.tstF == 1)
                    {
                        labelStorage1Mode.Text = "Test";
                        labelStorage1Mode.TextColor = Color.Red;

                    }
                    else
                    {
                        labelStorage1Mode.Text = str1.mdeStr;
                        labelStorage1Mode.TextColor = Color.Black;

                    }
                }
                else 
                {
                    labelStorage1Mode.Text = "Inactivated";
                    labelStorage1Mode.TextColor = Color.Black;
                    labelStorage1FanHours.Text = "Hours: ";

                }
                if (str2.actvF == 1)
                {
                    labelStorage2FanHours.Text = "Hours: " + str2.fanHStr;
                    if (app.cStatus.alrmF == 1)
                    {
                        labelStorage2Mode.Text = "Alarm";
                        labelStorage2Mode.TextColor = Color.Red;

                    }
                    else if (app.cStatus.tstF == 1)
                    {
                        labelStorage2Mode.Text = "Test";
                        labelStorage2Mode.TextColor = Color.Red;

                    }
                    else
                    {
                        labelStorage2Mode.Text = str2.mdeStr;
                        labelStorage2Mode.TextColor = Color.Black;

                    }
                }
                else
                {
                    labelStorage2Mode.Text = "Inactivated";
                    labelStorage2Mode.TextColor = Color.Black;
                    labelStorage2FanHours.Text = "Hours: ";
                }
                if (str3.actvF == 1)
                {
                    labelStorage3FanHours.Text = "Hours: " + str3.fanHStr;
                    if (app.cStatus.alrmF == 1)
                    {
                        labelStorage3Mode.Text = "Alarm";
                        labelStorage3Mode.TextColor = Color.Red;

                    }
                    else if (app.cStatus.tstF == 1)
                    {
                        labelStorage3Mode.Text = "Test";
                        labelStorage3Mode.TextColor = Color.Red;

                    }
                    else
                    {
                        labelStorage3Mode.Text = str3.mdeStr;
                        labelStorage3Mode.TextColor = Color.Black;

                    }

                }
                else
                {
                    labelStorage3Mode.Text = "Inactivated";
                    labelStorage3Mode.TextColor = Color.Black;
                    labelStorage3FanHours.Text = "Hours: ";

                }

                // Fan text and image are assigned only when the packed state changes, so the image
                // source is not reassigned every 500 ms.
                if (currentStateVal1 != prevStateVal1)
                {

                    // Inactive shows Silo6 whatever the relay flag is; active with relay on shows
                    // the slot's own animation; active with relay off shows Silo5.
                    if (str1.actvF == 0)
                    {
                        labelStorage1FanState.Text = "Fan: Off";
                        imageStorage1.Source = "Silo6";
                    }
                    else if (str1.rlyF == 1)
                    {
                        labelStorage1FanState.Text = "Fan: On";
                        imageStorage1.Source = "SiloAnimation1";
                    }
                    else
                    {
                        labelStorage1FanState.Text = "Fan: Off";
                        imageStorage1.Source = "Silo5";
                    }
                }
                if (currentStateVal2 != prevStateVal2)
                {

                    if (str2.actvF == 0)
                    {
                        labelStorage2FanState.Text = "Fan: Off";
                        imageStorage2.Source = "Silo6";
                    }
                    else if (str2.rlyF == 1)
                    {
                        labelStorage2FanState.Text = "Fan: On";
                        imageStorage2.Source = "SiloAnimation2";
                    }
                    else
                    {
                        labelStorage2FanState.Text = "Fan: Off";
                        imageStorage2.Source = "Silo5";
                    }
                }
                if (currentStateVal3 != prevStateVal3)
                {

                    if (str3.actvF == 0)
                    {
                        labelStorage3FanState.Text = "Fan: Off";
                        imageStorage3.Source = "Silo6";
                    }
                    else if (str3.rlyF == 1)
                    {
                        labelStorage3FanState.Text = "Fan: On";
                        imageStorage3.Source = "SiloAnimation3";
                    }
                    else
                    {
                        labelStorage3FanState.Text = "Fan: Off";
                        imageStorage3.Source = "Silo5";
                    }
                }

                // Parent is checked only after the delay, so one pass can finish before the loop
                // ends once the page is popped.
                await Task.Delay(500);
            } while (Parent != null);
        }

        /// <summary>
        /// The first slot opens settings for the offset itself with no comparison against
        /// OutputCount, unlike the other two slots.
        /// </summary>
        async void Storage1Tapped(object sender, System.EventArgs args)
        {
           await Navigation.PushAsync(new StorageSettingsPage(storCountOffset));
        }
        async void Storage2Tapped(object sender, System.EventArgs args)
        {
            // A slot past the last output ignores taps, e.g. with OutputCount 7 and offset 6,
            // counter 7 is not below 7, so nothing opens.
            int counter = storCountOffset + 1;
            if(counter < app.OutputCount)
            {
                await Navigation.PushAsync(new StorageSettingsPage(counter));

            }
        }
        async void Storage3Tapped(object sender, System.EventArgs args)
        {
            int counter = storCountOffset + 2;
            if (counter< app.OutputCount)
            {
                await Navigation.PushAsync(new StorageSettingsPage(counter));

            }
        }
        void PreviousButtonClicked(object sender, System.EventArgs args)
        {
            // Stepping back from the first group wraps to the last group's start: with OutputCount
            // 7, offset 0 becomes -3, then 3 * (6 / 3) = 6, because integer division rounds down
            // to a multiple of three.
            storCountOffset -= 3;
            if (storCountOffset < 0)
            {
                storCountOffset = (3 * ((app.OutputCount - 1)/ 3));
            }
        }
        void NextButtonClicked(object sender, System.EventArgs args)
        {
            // With OutputCount 7, offset 3 moves to 6, which is not above 6 and stays; offset 6
            // moves to 9 and wraps to 0.
            storCountOffset += 3;
            if (storCountOffset > (app.OutputCount - 1))
            {
                storCountOffset = 0;
            }
        }
        async void BackButtonClicked(object sender, System.EventArgs args)
        {
            // Popping detaches the page, which makes Parent null and ends RefreshLoop at its next
            // check.
            await Navigation.PopAsync();
        }
    }
}

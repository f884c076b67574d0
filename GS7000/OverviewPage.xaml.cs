/*
 * Shows the storage outputs eight at a time, read from the shared array app.cStatus.strStat, and
 * redraws the current page once a minute while the page is still attached to a parent. The
 * constructor works out the last page index from app.OutputCount and starts the refresh loop. The
 * Previous and Next buttons move pageNo with wrap-around and redraw at once. Tapping a frame turns
 * its slot number into an absolute output index and opens StorageSettingsPage, but only for an
 * active output.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GS7000
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OverviewPage : ContentPage
    {
        App app = (App)Application.Current;
        /// <summary>
        /// Zero-based page index. Page n shows entries n*8 through n*8+7 of strStat.
        /// </summary>
        int pageNo;
        /// <summary>
        /// The constructor replaces this starting value. Every page reads eight entries, so strStat
        /// must hold at least (maxPageNo + 1) * 8 entries.
        /// </summary>
        int maxPageNo = 2;
        /// <summary>
        /// Holds the eight entries for the current page. Each DisplayPage call fills it again.
        /// </summary>
        StorageStatus[] str = new StorageStatus[8];

        public OverviewPage()
        {
            InitializeComponent();

            // With the navigation bar hidden, the back button wired to BackButtonClicked is the
            // way back.
            NavigationPage.SetHasNavigationBar(this, false);

            // Integer division gives the last zero-based page. For example, 20 outputs give 19 / 8
            // = 2, so pages 0 to 2; 16 outputs give 15 / 8 = 1, so pages 0 and 1.
            maxPageNo = (app.OutputCount - 1) / 8;

            // Not awaited. The first DisplayPage runs before the constructor returns, and the loop
            // then resumes on each delay until the page has been popped.
            RefreshLoop();
        }

        /// <summary>
        /// Parent is tested only after each one-minute delay. After a pop, the loop therefore ends
        /// when its current delay runs out and does not draw again.
        /// </summary>
        async void RefreshLoop()
        {
            do
            {
                DisplayPage();

                await System.Threading.Tasks.Task.Delay(60000);
            } while (Parent != null);
        }

        void DisplayPage()
        {
            // Slot i on the page maps to pageNo * 8 + i. On page 1 that is entries 8 to 15.
            for (int i = 0; i < 8; i++)
            {
                str[i] = app.cStatus.strStat[pageNo * 8 + i];
                // The trimmed mode string is written back to the entry held in str, so the labels
                // show only the text before any parenthesis.
                str[i].mdeStr = removeAutoSubstring(str[i].mdeStr);
            }

            // The same pattern repeats for all eight slots. Slot k shows str[k-1]. An actvF of 1
            // gives a lavender frame, StorageNumberColor text, the mode and the fan hours. Any
            // other value gives a grey frame, black text, "Inactivated" and empty hours.
            labelStorageNumber1.Text = str[0].num.ToString();
            labelStorageName1.Text = str[0].name;
            if (str[0].actvF == 1)
            {
                Frame1.BackgroundColor = Color.FromRgb(230, 230, 250);
                labelStorageNumber1.TextColor = StorageNumberColor;
                labelStorageName1.TextColor = StorageNumberColor;
                labelStorageMode1.Text = str[0].mdeStr;
                labelStorageHours1.Text = str[0].fanHStr;
            }
            else
            {
                Frame1.BackgroundColor = Color.FromRgb(192, 192, 192);
                labelStorageNumber1.TextColor = Color.Black;
                labelStorageName1.TextColor = Color.Black;
                labelStorageMode1.Text = "Inactivated";
                labelStorageHours1.Text = "";
            }

            labelStorageNumber2.Text = str[1].num.ToString();
            labelStorageName2.Text = str[1].name;
            if (str[1].actvF == 1)
            {
                Frame2.BackgroundColor = Color.FromRgb(230, 230, 250);
                labelStorageNumber2.TextColor = StorageNumberColor;
                labelStorageName2.TextColor = StorageNumberColor;
                labelStorageMode2.Text = str[1].mdeStr;
                labelStorageHours2.Text = str[1].fanHStr;
            }
            else
            {
                Frame2.BackgroundColor = Color.FromRgb(192, 192, 192);
                labelStorageNumber2.TextColor = Color.Black;
                labelStorageName2.TextColor = Color.Black;
                labelStorageMode2.Text = "Inactivated";
                labelStorageHours2.Text = "";
            }

            labelStorageNumber3.Text = str[2].num.ToString();
            labelStorageName3.Text = str[2].name;
            if (str[2].actvF == 1)
            {
                Frame3.BackgroundColor = Color.FromRgb(230, 230, 250);
                labelStorageNumber3.TextColor = StorageNumberColor;
                labelStorageName3.TextColor = StorageNumberColor;
                labelStorageMode3.Text = str[2].mdeStr;
                labelStorageHours3.Text = str[2].fanHStr;
            }
            else
            {
                Frame3.BackgroundColor = Color.FromRgb(192, 192, 192);
                labelStorageNumber3.TextColor = Color.Black;
                labelStorageName3.TextColor = Color.Black;
                labelStorageMode3.Text = "Inactivated";
                labelStorageHours3.Text = "";
            }

            labelStorageNumber4.Text = str[3].num.ToString();
            labelStorageName4.Text = str[3].name;
            if (str[3].actvF == 1)
            {
                Frame4.BackgroundColor = Color.FromRgb(230, 230, 250);
                labelStorageNumber4.TextColor = StorageNumberColor;
                labelStorageName4.TextColor = StorageNumberColor;
                labelStorageMode4.Text = str[3].mdeStr;
                labelStorageHours4.Text = str[3].fanHStr;
            }
            else
            {
                Frame4.BackgroundColor = Color.FromRgb(192, 192, 192);
                labelStorageNumber4.TextColor = Color.Black;
                labelStorageName4.TextColor = Color.Black;
                labelStorageMode4.Text = "Inactivated";
                labelStorageHours4.Text = "";
            }

            labelStorageNumber5.Text = str[4].num.ToString();
            labelStorageName5.Text = str[4].name;
            if (str[4].actvF == 1)
            {
                Frame5.BackgroundColor = Color.FromRgb(230, 230, 250);
                labelStorageNumber5.TextColor = StorageNumberColor;
                labelStorageName5.TextColor = StorageNumberColor;
                labelStorageMode5.Text = str[4].mdeStr;
                labelStorageHours5.Text = str[4].fanHStr;
            }
            else
            {
                Frame5.BackgroundColor = Color.FromRgb(192, 192, 192);
                labelStorageNumber5.TextColor = Color.Black;
                labelStorageName5.TextColor = Color.Black;
                labelStorageMode5.Text = "Inactivated";
                labelStorageHours5.Text = "";
            }

            labelStorageNumber6.Text = str[5].num.ToString();
            labelStorageName6.Text = str[5].name;
            if (str[5].actvF == 1)
            {
                Frame6.BackgroundColor = Color.FromRgb(230, 230, 250);
                labelStorageNumber6.TextColor = StorageNumberColor;
                labelStorageName6.TextColor = StorageNumberColor;
                labelStorageMode6.Text = str[5].mdeStr;
                labelStorageHours6.Text = str[5].fanHStr;
            }
            else
            {
                Frame6.BackgroundColor = Color.FromRgb(192, 192, 192);
                labelStorageNumber6.TextColor = Color.Black;
                labelStorageName6.TextColor = Color.Black;
                labelStorageMode6.Text = "Inactivated";
                labelStorageHours6.Text = "";
            }

            labelStorageNumber7.Text = str[6].num.ToString();
            labelStorageName7.Text = str[6].name;
            if (str[6].actvF == 1)
            {
                Frame7.BackgroundColor = Color.FromRgb(230, 230, 250);
                labelStorageNumber7.TextColor = StorageNumberColor;
                labelStorageName7.TextColor = StorageNumberColor;
                labelStorageMode7.Text = str[6].mdeStr;
                labelStorageHours7.Text = str[6].fanHStr;
            }
            else
            {
                Frame7.BackgroundColor = Color.FromRgb(192, 192, 192);
                labelStorageNumber7.TextColor = Color.Black;
                labelStorageName7.TextColor = Color.Black;
                labelStorageMode7.Text = "Inactivated";
                labelStorageHours7.Text = "";
            }

            // Last slot. It completes the eight frames, which match the eight entries loaded
            // above.
            labelStorageNumber8.Text = str[7].num.ToString();
            labelStorageName8.Text = str[7].name;
            if (str[7].actvF == 1)
            {
                Frame8.BackgroundColor = Color.FromRgb(230, 230, 250);
                labelStorageNumber8.TextColor = StorageNumberColor;
                labelStorageName8.TextColor = StorageNumberColor;
                labelStorageMode8.Text = str[7].mdeStr;
                labelStorageHours8.Text = str[7].fanHStr;
            }
            else
            {
                Frame8.BackgroundColor = Color.FromRgb(192, 192, 192);
                labelStorageNumber8.TextColor = Color.Black;
                labelStorageName8.TextColor = Color.Black;
                labelStorageMode8.Text = "Inactivated";
                labelStorageHours8.Text = "";
            }
        }

        /// <summary>
        /// Cuts the string at its first '(' and keeps anything in front of it, including a trailing
        /// space: "Cooling (Auto)" becomes "Cooling ". A null string, or one with no '(', comes
        /// back unchanged.
        /// </summary>
        string removeAutoSubstring(string s)
        {
            if (s != null)
            {
                int index = s.IndexOf('(');
                if (index != -1)
                {
                    s = s.Remove(index);
                }
            }
            return s;
        }

        void PreviousButtonClicked(object sender, EventArgs args)
        {
            // Going back from page 0 wraps to maxPageNo, so with pages 0 to 2, Previous on page 0
            // shows page 2.
            pageNo--;

            if (pageNo < 0)
            {
                pageNo = maxPageNo;
            }
            DisplayPage();
        }

        async void BackButtonClicked(object sender, EventArgs args)
        {
            // Popping removes this page from the stack, which clears Parent and ends RefreshLoop
            // after its pending delay.
            await Navigation.PopAsync();
        }

        void NextButtonClicked(object sender, EventArgs args)
        {
            // Going forward from the last page wraps to 0.
            pageNo++;

            if (pageNo > maxPageNo)
            {
                pageNo = 0;
            }
            DisplayPage();
        }

        async void FrameTapped(object sender, EventArgs args)
        {
            int outputNo = 0;

            // Each frame's StyleId is expected to hold its one-based slot number, "1" to "8".
            // TryParse sets outputNo to 0 when the text does not parse.
            int.TryParse(((Frame)sender).StyleId, out outputNo);

            // Turns the slot into a zero-based absolute index. For example, StyleId "3" on page 1
            // gives 2 + 8 = 10.
            outputNo--;
            outputNo += pageNo * 8;

            // Reads the shared array rather than str, so the check uses the current activation
            // flag. Taps on inactive outputs do nothing.
            if (app.cStatus.strStat[outputNo].actvF == 1)
            {
                // The settings page receives the zero-based absolute output index.
                await Navigation.PushAsync(new StorageSettingsPage(outputNo));
            }
        }
    }
}

/*
 * Keeps a Bluetooth link to a controller open and shows its status on the main page. The
 * constructor starts two endless async loops that share this page's fields. The 250 ms loop reads
 * bytes into receiveBuffer until a line feed arrives, then handles the message by its prefix and
 * clears errorCount. The 1 s loop sends a status line, or the battery level on every 30th tick. It
 * also counts ticks, and after eight ticks with no complete message it closes the socket and
 * reconnects to the bonded device named app.btDeviceName.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Text;

using Android.Bluetooth;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace GS7000
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// Platform-specific toast service, resolved once per page through the DependencyService.
        /// </summary>
        PopMessage popMessage = DependencyService.Get<PopMessage>();
        App app = (App)Xamarin.Forms.Application.Current;
        /// <summary>
        /// Holds the bytes of the message being gathered; it is allocated in the constructor with
        /// app.rxBuffSize bytes.
        /// </summary>
        byte[] receiveBuffer;
        /// <summary>
        /// Number of bytes gathered so far, and also the offset where the next read writes.
        /// </summary>
        int rxBuffIndex = 0;
        /// <summary>
        /// Counts one-second ticks since the last complete message; a value of 8 triggers a
        /// reconnect.
        /// </summary>
        int errorCount = 0;
        /// <summary>
        /// Stays false while a reconnect is in progress, so CheckInputStream does not read from the
        /// closing or replaced socket.
        /// </summary>
        bool connectionOpenFlag = true;

        public MainPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            // The buffer must exist before TimerLoop250 starts, because its first call to
            // CheckInputStream reads into it.
            receiveBuffer = new byte[app.rxBuffSize];
            TimerLoop250();
            TimerLoop1000();
        }
        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the hardware back button, so this root page cannot be
            // popped.
            return true;
        }


        private async void TimerLoop1000()
        {
            // cnt runs from 1 to 29 for status sends; when it reaches 30 the battery is sent and
            // cnt returns to 1, so the battery goes out once every 30 s.
            int cnt = 1;
            while (true)
            {
                await Task.Delay(1000);                         //Delay 1s
                errorCount++;
                try
                {
                    // If btSocket is null after a failed reconnect, this throws and the empty
                    // catch swallows it, so errorCount still climbs toward another attempt.
                    if (app.btSocket.IsConnected)
                    {
                        string sendString;
                        if ((cnt % 30) == 0)
                        {
                            sendString = String.Format("battery,{0:F2}\r\n",Battery.ChargeLevel);
                            cnt = 1;
                        }
                        else
                        {
                            sendString = String.Format("status,1,none\r\n");
                            cnt++;
                        }
                        await BlueInterface.SendString(sendString, app.btSocket);
                    }
                }
                catch
                {
                }
                // errorCount is reset to 0 here. If the reconnect fails, connectionOpenFlag stays
                // false and the next attempt follows about eight ticks later.
                if (errorCount >= 8)
                {
                    connectionOpenFlag = false;
                    errorCount = 0;
                    try
                    {
                        app.btSocket.Close();
                    }
                    catch { }
                    popMessage.ShortAlert("Connection lost!");
                    await Task.Delay(1000);
                    popMessage.ShortAlert("Attempting to reconnect...");
                    await Task.Delay(1000);
                    // FirstOrDefault gives null when no bonded device has the stored name.
                    app.btDevice = app.btAdapter.BondedDevices.Where(bd => bd.Name == app.btDeviceName).FirstOrDefault();
                    app.btSocket = await BlueInterface.ConnectDevice(app.btDevice);
                    await Task.Delay(1000);
                    if (app.btSocket != null)
                    {
                        popMessage.LongAlert("Connected");
                        connectionOpenFlag = true;
                    }
                }
            }
        }

        private async void TimerLoop250()
        {
            while (true)
            {
                // This is true only once a line feed is somewhere in the gathered bytes.
                if (await CheckInputStream())
                {
                    string receiveString;
                    errorCount = 0;                         //Clear error count
                    // The whole gathered range is decoded, including any bytes after the line
                    // feed. Those bytes are then dropped when the buffer is cleared below.
                    receiveString = Encoding.ASCII.GetString(receiveBuffer, 0, rxBuffIndex);
                    if (receiveString.StartsWith("{\"ConStat\":{"))
                        UpdateStatusParameters(readJsonString(receiveString));
                    else if (receiveString.StartsWith("network,"))
                    {
                        String[] sreadString = receiveString.Split(',');
                        // Fields are taken by position: index 1 is the SSID and index 2 is the
                        // password.
                        app.NetworkSSID = sreadString[1];
                        app.NetworkPassword = sreadString[2];
                    }
                    else if (receiveString.StartsWith("server,"))
                    {
                        String[] strSettings = receiveString.Trim().Split(',');
                        app.Server = strSettings[1];
                    }
                    else if (receiveString.StartsWith("apn,"))
                    {
                        //Trim strips all leading and trailing spaces.
                        String[] strSettings = receiveString.Trim().Split(',');                            
                        app.APN= strSettings[1];                                                         
                    }
                    //Prepare for the next string
                    BlueInterface.btSendLockFlag = false;   //Allow new sends
                    // Clearing the buffer and resetting the index start the next message at offset
                    // 0, so the line-feed scan does not see the old one.
                    Array.Clear(receiveBuffer, 0, app.rxBuffSize);
                    rxBuffIndex = 0;
                }
                await Task.Delay(250);
            }
        }

        /// <summary>
        /// Copies a parsed status into app.cStatus and refreshes the page; a null status, meaning a
        /// failed parse, changes nothing.
        /// </summary>
        void UpdateStatusParameters(ControllerStatus controllerStatus)
        {
            if (controllerStatus != null)
            {
                app.cStatus = controllerStatus;
                // OutputCount becomes the index of the first storage whose actvF is 0, or
                // maxStorages if none is 0. For example, with storages 0–8 active and storage 9
                // inactive, the count is 9.
                app.OutputCount = app.maxStorages;
                for (int storageCount = 0; storageCount < app.maxStorages; storageCount++)
                {
                    if (app.cStatus.strStat[storageCount].actvF == 0)
                    {
                        app.OutputCount = storageCount;
                        break;
                    }
                } 
                buttonStorage1.IsEnabled = true;
                // Each button opens a group of six storages starting at 0, 6, 12 or 18. A count of
                // 9 enables buttons 1 and 7 only.
                if (app.OutputCount < 7)
                {
                    buttonStorage7.IsEnabled = false;
                    buttonStorage13.IsEnabled = false;
                    buttonStorage19.IsEnabled = false;
                }
                else if (app.OutputCount < 13)
                {
                    buttonStorage7.IsEnabled = true;
                    buttonStorage13.IsEnabled = false;
                    buttonStorage19.IsEnabled = false;
                }
                else if (app.OutputCount < 19)
                {
                    buttonStorage7.IsEnabled = true;
                    buttonStorage13.IsEnabled = true;
                    buttonStorage19.IsEnabled = false;
                }
                else
                {
                    buttonStorage7.IsEnabled = true;
                    buttonStorage13.IsEnabled = true;
                    buttonStorage19.IsEnabled = true;
                }

                if (app.cStatus.alrmF == 1)
                    frameLeft.BackgroundColor = Color.Orange;
                else
                    frameLeft.BackgroundColor = Color.FromRgb(215, 234, 249);

                // The field is right-aligned to width 4 with one decimal. For example, 23.46 gives
                // "23.5", and 0.4 gives "  .4" because # drops the leading zero.
                labelTempDB.Text = String.Format("{0,4:##.0}", app.cStatus.DB);
                labelRH.Text = String.Format("{0,4:##.0}", app.cStatus.RH);
                labelTempWB.Text = String.Format("{0,4:##.0}", app.cStatus.WB);
                labelSHWB.Text = String.Format("{0,4:##.0}", app.cStatus.SH);
                labelComms.Text = app.cStatus.CS;
                labelGenerator.Text = app.cStatus.GS;
                labelTime.Text = "System Clock: " + app.cStatus.TS;
            }           

        }
        /// <summary>
        /// Returns false when reading is paused, when no line feed has arrived yet, or when the
        /// read throws. The caller then simply tries again 250 ms later.
        /// </summary>
        private async Task<bool> CheckInputStream()
        {
            bool returnVal = false;
            if (connectionOpenFlag)
            {
                try
                {
                    // Each read appends at most a third of the buffer at rxBuffIndex. Bytes pile
                    // up across ticks until a line feed (0x0A) turns up anywhere in what has been
                    // gathered. Once more than two thirds have gathered without one, they are
                    // dropped, so that the next read still fits in the buffer.
                    if (rxBuffIndex > app.rxBuffSize - app.rxBuffSize / 3)
                        rxBuffIndex = 0;
                    int i = await app.btSocket.InputStream.ReadAsync(receiveBuffer, rxBuffIndex, app.rxBuffSize / 3);
                    // A read of 0 bytes leaves rxBuffIndex unchanged and returns false.
                    if (i > 0)
                    {
                        rxBuffIndex += i;
                        for (int k = 0; k < rxBuffIndex; k++)
                        {
                            if (receiveBuffer[k] == 0x0A)
                            {
                                returnVal = true;
                                break;
                            }
                        }
                    }
                }
                catch
                {

                }
            }
            return returnVal;
        }
        /// <summary>
        /// Strips the outer wrapper and deserializes the inner object. It returns null when
        /// deserialization fails, and a default ControllerStatus when the prefix does not match.
        /// </summary>
        ControllerStatus readJsonString(string jsonString)
        {
            ControllerStatus responseData = new ControllerStatus();
            int position;
            if (jsonString.StartsWith("{\"ConStat\":{"))
            {                
                // The 11 characters removed are {"ConStat": so the remaining text begins with the
                // inner object's opening brace.
                jsonString = jsonString.Substring(11);                                      //Crude separation of "ConStat:{}" json headers
                // Cutting at the last '}' removes the wrapper's closing brace along with any
                // trailing CR/LF.
                position = jsonString.LastIndexOf('}');
                jsonString = jsonString.Substring(0, position);
                try
                {
                    responseData = Newtonsoft.Json.JsonConvert.DeserializeObject<ControllerStatus>(jsonString);
                }
                catch { responseData = null; }
            }
            return responseData;
        }

        //Buttons tap gesture recognisers and clicked events below here
        async private void LabelTimeTapped(object sender, EventArgs args)
        {
            // Sends the phone's local time as day/month/year with a 24-hour clock. The toast
            // appears once the send completes, without waiting for any reply.
            await BlueInterface.SendString("clock," + DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + "\r\n", app.btSocket);
            popMessage.ShortAlert("Clock Synchronised");
        }
        async private void Storage1ButtonClicked(object sender, EventArgs args)
        {
            // The argument is the zero-based index of the first storage shown on the page.
            await Navigation.PushAsync(new StoragesPage(0));
        }
        async private void Storage7ButtonClicked(object sender, EventArgs args)
        {
            await Navigation.PushAsync(new StoragesPage(6));
        }
        async private void Storage13ButtonClicked(object sender, EventArgs args)
        {
            await Navigation.PushAsync(new StoragesPage(12));
        }
        async private void Storage19ButtonClicked(object sender, EventArgs args)
        {
            await Navigation.PushAsync(new StoragesPage(18));
        }
        async private void ToolsButtonClicked(object sender, EventArgs args)
        {
            await Navigation.PushAsync(new ToolsPage());
        }
        async private void AboutButtonClicked(object sender, EventArgs args)
        {
            await Navigation.PushAsync(new AboutPage());
        }
    }
}

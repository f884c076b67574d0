/*
 * Shows and edits a device's network, server and APN settings over the app's Bluetooth socket. The
 * constructor empties the shared network, server and APN fields on the App object and starts a
 * polling loop. Until a field holds a value, the loop sends a read command for it. Once the field
 * has a value, the loop copies it into its entry a single time. Confirming an entry trims it to a
 * length cap and sends a write command twice. Going back empties the shared fields again.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;
using System.Threading.Tasks;

namespace GS7000
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SettingsPage : ContentPage
	{
		PopMessage popMessage = DependencyService.Get<PopMessage>();
		App app = (App)Xamarin.Forms.Application.Current;

		public SettingsPage ()
		{
			InitializeComponent();
			NavigationPage.SetHasNavigationBar(this, false);
			
			// clear temporary memory
			app.NetworkSSID = "";
			app.NetworkPassword = "";
			app.Server = "";
			app.APN = "";

			// Not awaited, so the constructor returns while the loop keeps running through its
			// awaits.
			RefreshLoop();

		}

		/// <summary>
		/// Runs until the page has been popped.
		/// </summary>
		private async void RefreshLoop()
		{
			// ask the device for current network, server and APN
			bool networkDisplaySetEver = false;
			// Each flag lets an entry be filled only the first time its value is known, so later
			// ticks don't overwrite what the user has typed.
			bool serverDisplaySetEver = false;
			bool apnDisplaySetEver = false;

			do
			{
				// A query is sent only while both values are empty; an SSID with an empty password
				// already counts as known.
				if ( app.NetworkSSID.Length == 0 && app.NetworkPassword.Length == 0 )
				{
					QueryNetworkSettings();
					// Each pending query adds 500 ms, so one pass takes between 1 and 2.5 seconds.
					await Task.Delay(500);
				}
				else
				{
					if (!networkDisplaySetEver)
					{
						EntrySSID.Text = app.NetworkSSID;
						EntryPassword.Text = app.NetworkPassword;
						networkDisplaySetEver = true;
					}
				}

				if (app.Server.Length == 0)
				{
					QueryServerSettings();
					await Task.Delay(500);
				}
				else
				{
					if (!serverDisplaySetEver)
					{
						EntryServer.Text = app.Server;
						serverDisplaySetEver = true;
					}
				}

				if (app.APN.Length == 0)
				{
					QueryAPNSetting();
					await Task.Delay(500);
				}
				else
				{
					if (!apnDisplaySetEver)
					{
						EntryAPN.Text = app.APN;
						apnDisplaySetEver = true;
					}
				}
				
				// Parent becomes null once the page is popped, which ends the loop after the
				// current pass.
				await Task.Delay(1000);
			} while (Parent != null);

		}

		/// <summary>
		/// The caller doesn't wait for the send to finish; its own delay paces the queries.
		/// </summary>
		private async void QueryNetworkSettings()
		{
			await BlueInterface.SendString("network,read\r\n", app.btSocket);
		}

		private async void QueryServerSettings()
		{
			await BlueInterface.SendString("server,read\r\n", app.btSocket);
		}

		private async void QueryAPNSetting()
		{
			await BlueInterface.SendString("apn,read\r\n", app.btSocket);
		}

		async void BackButtonClicked(object sender, EventArgs args)
		{
			// clear temporary memory
			app.NetworkSSID = "";
			app.NetworkPassword = "";
			app.Server = "";
			app.APN = "";

			await Navigation.PopAsync();
		}

		private async void EntrySSIDCompleted(object sender, EventArgs args)
		{
			// Both fields are capped at 30 characters, and the trimmed text is put back so the
			// entry shows what is sent.
			if (EntrySSID.Text.Length > 30)
			{
				EntrySSID.Text = EntrySSID.Text.Substring(0, 30);
			}

			if (EntryPassword.Text.Length > 30)
			{
				EntryPassword.Text = EntryPassword.Text.Substring(0, 30);
			}

			// The write always carries both the SSID and the password, so confirming either field
			// resends the pair. Its fields are split on commas, so a comma in either is refused.
			if (EntrySSID.Text.Contains(",") || EntryPassword.Text.Contains(","))
			{
				popMessage.ShortAlert("No commas in the network name or password");
				return;
			}
			// For example, SSID "home" and password "pw" give "network,write,home,pw,80\r\n".
			string networkString = "network,write," + EntrySSID.Text + "," + EntryPassword.Text + ",80\r\n";
			await BlueInterface.SendString(networkString, app.btSocket);
			// Every write command on this page is sent twice, 100 ms apart.
			await Task.Delay(100);
			await BlueInterface.SendString(networkString, app.btSocket);
		}

		/// <summary>
		/// Same steps as EntrySSIDCompleted, so confirming either field writes the pair.
		/// </summary>
		private async void EntryPasswordCompleted(object sender, EventArgs args)
		{
			if (EntrySSID.Text.Length > 30)
			{
				EntrySSID.Text = EntrySSID.Text.Substring(0, 30);
			}

			if (EntryPassword.Text.Length > 30)
			{
				EntryPassword.Text = EntryPassword.Text.Substring(0, 30);
			}

			if (EntrySSID.Text.Contains(",") || EntryPassword.Text.Contains(","))
			{
				popMessage.ShortAlert("No commas in the network name or password");
				return;
			}
			string networkString = "network,write," + EntrySSID.Text + "," + EntryPassword.Text + ",80\r\n";
			await BlueInterface.SendString(networkString, app.btSocket);
			await Task.Delay(100);
			await BlueInterface.SendString(networkString, app.btSocket);
		}

		private async void EntryServerCompleted(object sender, EventArgs args)
		{
			// The server cap is 126 characters; unlike the network write, it has no comma check.
			if (EntryServer.Text.Length > 126)
			{
				EntryServer.Text = EntryServer.Text.Substring(0, 126);
			}

			string serverString = "server,write," + EntryServer.Text + "\r\n";
			await BlueInterface.SendString(serverString, app.btSocket);
			await Task.Delay(100);
			await BlueInterface.SendString(serverString, app.btSocket);
		}

		private async void EntryAPNCompleted(object sender, EventArgs args)
		{
			if (EntryAPN.Text.Length > 64)
			{
				EntryAPN.Text = EntryAPN.Text.Substring(0, 64);
			}

			// For example, "internet" gives "apn,write,internet\r\n", capped above at 64
			// characters.
			string apnString = "apn,write," + EntryAPN.Text + "\r\n";
			await BlueInterface.SendString(apnString, app.btSocket);
			await Task.Delay(100);
			await BlueInterface.SendString(apnString, app.btSocket);
		}
	}
}

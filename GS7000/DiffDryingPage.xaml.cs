/*
 * Lets the user edit the drying settings for one storage unit and send them over Bluetooth. The
 * constructor copies start moisture, target moisture, start weight and grain name from app.cStatus
 * into local fields. The +/- buttons and a wrap-around grain picker then change only those copies,
 * while RefreshLoop redraws every 200 ms, showing live readings next to the edits. When the user
 * leaves through BackButtonClicked, a status/save message is sent only if changeFlag is set, and
 * then the page is popped.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GS7000 {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DiffDryingPage : ContentPage {

		/// <summary>
		/// Shared application object; cStatus supplies the displayed values and btSocket carries
		/// the outgoing message.
		/// </summary>
		App					app = (App)Xamarin.Forms.Application.Current;
		int					strID;
		/// <summary>
		/// Set by every edit handler and by the grain tap, never cleared; moving the grain focus
		/// alone does not set it.
		/// </summary>
		bool				changeFlag;
		List<string>		grainList = new List<string>();
		/// <summary>
		/// grainSelectedIndex is the committed grain, grainFocusIndex the one centred in the
		/// picker; they differ until the centre is tapped.
		/// </summary>
		int					grainSelectedIndex;
		int					grainFocusIndex;
		int					grainFU;
		int					grainFL;
		int					maxGrainIndex;
		float				startMoisture;
		float				targetMoisture;
		int					startWeight;

		public DiffDryingPage (int storageID) {
			InitializeComponent();
			NavigationPage.SetHasNavigationBar(this, false);
			strID = storageID;
			// Splitting an empty string still yields one empty entry, so the list has at least one
			// element and maxGrainIndex is at least 0.
			foreach(string s in app.cStatus.grains.Split(',')){ grainList.Add(s); }
			startMoisture = app.cStatus.strStat[strID].strtM;
			targetMoisture = app.cStatus.strStat[strID].tgtM;
			startWeight = app.cStatus.strStat[strID].strtW;
			// A stored name not found in the list falls back to index 0.
			grainSelectedIndex = GetGrainIndexFromString(app.cStatus.strStat[strID].gtName);
			grainFocusIndex = grainSelectedIndex;
			maxGrainIndex = grainList.Count - 1;
			RefreshLoop();
		}

		/// <summary>
		/// Refreshes every 200 ms so live readings from cStatus appear while the local edits stay
		/// as they are, until the page has been popped.
		/// </summary>
		private async void RefreshLoop() {
			do {
				UpdateDisplay();
				await Task.Delay(200);
			} while(Parent != null);
		}

		private void UpdateDisplay() {
			StorageStatus   s;
			s = app.cStatus.strStat[strID];
			labelStorageNumber.Text = s.num.ToString();
			labelStorageName.Text = s.name;
			labelEstStartMoisture.Text = String.Format("{0:N1}%", startMoisture);
			labelTargetMoisture.Text = String.Format("{0:N1}%", targetMoisture);
			labelStartWeight.Text = String.Format("{0:D}", startWeight);
			labelEstMoisture.Text = String.Format("{0:N1} % WB", s.estM);
			labelExitTemp.Text = String.Format("{0:N1} °C", s.exDB);
			labelExitRH.Text = String.Format("{0:N1} %", s.exRH);
			labelExitSH.Text = String.Format("{0:N1} g/kg", s.exSH);
			// Neighbours wrap around: with 4 grains and focus 3, grainFU becomes 0 and grainFL
			// becomes 2.
			grainFU = grainFocusIndex + 1;
			if ( grainFU > maxGrainIndex ) { grainFU = 0; }
			grainFL = grainFocusIndex - 1;
			if ( grainFL < 0 ) { grainFL = maxGrainIndex; }
			labelGrainTop.Text = grainList[grainFL];
			if ( grainFL == grainSelectedIndex ) { labelGrainTop.TextColor = ValueColor; }
			else { labelGrainTop.TextColor = Color.Gray; }
			buttonGrainCentre.Text = grainList[grainFocusIndex];
			if ( grainFocusIndex == grainSelectedIndex ) { buttonGrainCentre.TextColor = ValueColor; }
			else { buttonGrainCentre.TextColor = Color.Gray; }
			labelGrainBottom.Text = grainList[grainFU];
			if ( grainFU == grainSelectedIndex ) { labelGrainBottom.TextColor = ValueColor; }
			else { labelGrainBottom.TextColor = Color.Gray; }
		}

		private int GetGrainIndexFromString(string s) {
			int		i;
			// With no match the loop ends with i equal to Count, which the next line maps to 0.
			for( i = 0; i < grainList.Count; i++ ) { if ( s == grainList[i] ) { break; }; }
			if ( i >= grainList.Count ) { i = 0; }
			return i;
		}

		/// <summary>
		/// Step grows with the current weight: 1000 gives 100, 499 gives 10, 50 gives 5.
		/// </summary>
		private int CalculateStartWeightStep() {
			if (startWeight >= 1000) { return 100; }
			else if (startWeight >= 500) { return 50; }
			else if (startWeight >= 100) { return 10; }
			else if (startWeight >= 50) { return 5; }
			else { return 1; }
		}

		private void StartMoistureUpButtonClicked(object sender, EventArgs args) {
			changeFlag = true;
			// The cap is tested before adding, so from 19.5 the value reaches 20.0 and then stops.
			if(startMoisture < 20.0) { startMoisture += 0.5f; }
			UpdateDisplay();
		}

		private void StartMoistureDownButtonClicked(object sender, EventArgs args) {
			changeFlag = true;
			if(startMoisture > 10.0) { startMoisture -= 0.5f; }
			// Keeps start at least 1.0 above target: with target 14.0 and start 15.0, one press
			// gives 14.5, which is clamped back to 15.0.
			if(startMoisture < targetMoisture + 1.0f) { startMoisture = targetMoisture + 1.0f; }
			UpdateDisplay();
		}

		private void TargetMoistureUpButtonClicked(object sender, EventArgs args) {
			changeFlag = true;
			if(targetMoisture < 16.0) { targetMoisture += 0.5f; }
			// Mirrors the start-moisture rule so target never comes within 1.0 of start.
			if(targetMoisture > startMoisture - 1.0f) { targetMoisture = startMoisture - 1.0f; }
			UpdateDisplay();
		}

		private void TargetMoistureDownButtonClicked(object sender, EventArgs args) {
			changeFlag = true;
			if(targetMoisture > 8.0) { targetMoisture -= 0.5f; }
			UpdateDisplay();
		}

		private void StartWeightUpButtonClicked(object sender, EventArgs args) {
			int		step;
			changeFlag = true;
			step = CalculateStartWeightStep();
			// The step is chosen from the value before the change and the bound is tested before
			// adding, so 1950 becomes 2050.
			if(startWeight < 2000) { startWeight += step; }
			UpdateDisplay();
		}

		private void StartWeightDownButtonClicked(object sender, EventArgs args) {
			int		step;
			changeFlag = true;
			step = CalculateStartWeightStep();
			// For example, 100 steps down by 10 to 90, and 21 steps down by 1 to 20.
			if(startWeight > 20) { startWeight -= step; }
			UpdateDisplay();
		}

		private void GrainTypeNextButtonClicked(object sender, EventArgs args) {
			if ( grainFocusIndex == maxGrainIndex ) { grainFocusIndex = 0; }
			else { grainFocusIndex++; }
			UpdateDisplay();
		}

		private void GrainTypeBackButtonClicked(object sender, EventArgs args) {
			if ( grainFocusIndex == 0 ) { grainFocusIndex = maxGrainIndex; }
			else { grainFocusIndex--; }
			UpdateDisplay();
		}

		/// <summary>
		/// No redraw here; the refresh loop shows the new colours within 200 ms.
		/// </summary>
		private void LabelGrainTypeTapped (object sender, EventArgs args) {
			grainSelectedIndex = grainFocusIndex;
			changeFlag = true;
		}

		private async void BackButtonClicked(object sender, EventArgs args) {
			string outputMessage;
			if (changeFlag) {
				// Each setting is prefixed with S and the 1-based storage number (strID 0 gives
				// S1), moisture has one decimal, and the line ends with save and CRLF.
				outputMessage = $"status,1,S{strID+1};grain;{grainList[grainSelectedIndex]},S{strID+1};startM;{startMoisture:N1},S{strID+1};targetM;{targetMoisture:N1},S{strID+1};startW;{startWeight:D},save\r\n";
				await BlueInterface.SendString(outputMessage, app.btSocket);
				// The same message is sent twice, 100 ms apart.
				await Task.Delay(100);
				await BlueInterface.SendString(outputMessage, app.btSocket);
			}
			await Navigation.PopAsync();
		}

	}
}

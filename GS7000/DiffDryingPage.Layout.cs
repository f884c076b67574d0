/*
 * Builds the whole differential drying settings page in code: a title bar, a storage heading, an
 * upper row of three panels (grain type selector, estimated start moisture and target moisture)
 * and a lower row of three panels (sensor readings, start weight and a Back button). The
 * constructor calls InitializeComponent once, which creates each control, keeps it in a field so
 * the click handlers can later change its text, and positions it through the static helpers.
 * MakeGrid builds star-sized rows and columns, Place sets a child's grid position and adds it,
 * MakePanel wraps content in a tinted Frame placed by column, and MakeStepperGrid lays out a
 * caption, a value and up and down buttons. Every label and button starts with fixed text set
 * here.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

// ************************************************************************
//    THIS IS THE PROGRAM MODE PAGE
//    RESPONSIBLE FOR THE USER SPECIFYING HOW DIFFERENTIAL DRYING 
//    SHOULD ESTIMATE MOISTURE AND TERMINATE DRYING.
// ************************************************************************

namespace GS7000
{
	public partial class DiffDryingPage : ContentPage
	{
		/// <summary>
		/// PanelColor tints every Frame made by MakePanel; ValueColor marks the editable values and
		/// their arrow buttons.
		/// </summary>
		static readonly Color PanelColor = Color.FromHex ("#D7EAF9");
		static readonly Color ValueColor = Color.FromHex ("#0000C0");

		/// <summary>
		/// Every control field is assigned in InitializeComponent, so it is set once the
		/// constructor returns.
		/// </summary>
		private Label titleBar;
		private Label labelStorageNumber;
		private Label labelStorageName;
		private Grid Upper;
		private Frame frameGrainType;
		private Label labelGrainTop;
		private Button buttonGrainCentre;
		private Label labelGrainBottom;
		private Button buttonGrainTypeBack;
		private Button buttonGrainTypeNext;
		private Frame frameEstStartMoisture;
		private Button buttonStartMoistureUp;
		private Label labelEstStartMoisture;
		private Button buttonStartMoistureDown;
		private Frame frameTargetMoisture;
		private Button buttonTargetMoistureUp;
		private Label labelTargetMoisture;
		private Button buttonTargetMoistureDown;
		private Grid Lower;
		private Frame frameReadings;
		private Label labelEstMoisture;
		private Label labelExitTemp;
		private Label labelExitRH;
		private Label labelExitSH;
		private Frame frameStartWeight;
		private Button buttonStartWeightUp;
		private Label labelStartWeight;
		private Button buttonStartWeightDown;
		private Frame frameBack;
		private Button buttonBack;

		public DiffDryingPage ()
		{
			// Nothing is shown until this runs, since it also assigns Content at its end.
			InitializeComponent ();
		}

		private void InitializeComponent ()
		{
			// Title and storage heading
			titleBar = MakeLabel ("Differential Drying Mode Settings", NamedSize.Small, Color.White, LayoutOptions.FillAndExpand, LayoutOptions.FillAndExpand);
			titleBar.BackgroundColor = Color.FromRgb (0, 0, 128);
			titleBar.HorizontalTextAlignment = TextAlignment.Start;
			titleBar.VerticalTextAlignment = TextAlignment.Center;

			labelStorageNumber = MakeLabel ("2", NamedSize.Title, Color.Black, LayoutOptions.Start, LayoutOptions.Start);
			labelStorageNumber.HorizontalTextAlignment = TextAlignment.Start;
			labelStorageNumber.BackgroundColor = Color.White;

			labelStorageName = MakeLabel ("Storage 2 Diff Drying Settings", NamedSize.Title, Color.Black, LayoutOptions.CenterAndExpand, LayoutOptions.FillAndExpand);
			labelStorageName.BackgroundColor = Color.White;
			labelStorageName.HorizontalTextAlignment = TextAlignment.Center;
			labelStorageName.VerticalTextAlignment = TextAlignment.Center;

			// Grain type selector
			var grainTypeGrid = MakeGrid (new[] { 1.1, 1.8, 2.3, 1.8 }, new[] { 4.0, 1.0 });
			// The caption sits in row 0 and spans both columns.
			Place (grainTypeGrid, MakeLabel ("Grain Type", NamedSize.Small, Color.Black, LayoutOptions.Center, LayoutOptions.Start), 0, 0, 1, 2);

			labelGrainTop = MakeLabel ("Corn", NamedSize.Small, Color.Gray, LayoutOptions.Start, LayoutOptions.End);
			Place (grainTypeGrid, labelGrainTop, 1, 0);

			buttonGrainCentre = MakeButton ("Auto Continuous", ValueColor, LayoutOptions.CenterAndExpand, LabelGrainTypeTapped);
			buttonGrainCentre.Padding = new Thickness (1);
			// The request is larger than any cell, so the button grows as far as its star cell
			// allows, as the 2000 height from MakeButton does vertically.
			buttonGrainCentre.WidthRequest = 2000;
			Place (grainTypeGrid, buttonGrainCentre, 2, 0);

			labelGrainBottom = MakeLabel ("Wheat Duram", NamedSize.Small, Color.Gray, LayoutOptions.Start, LayoutOptions.Start);
			Place (grainTypeGrid, labelGrainBottom, 3, 0);

			buttonGrainTypeBack = MakeButton ("▲", ValueColor, LayoutOptions.EndAndExpand, GrainTypeBackButtonClicked);
			buttonGrainTypeNext = MakeButton ("▼", ValueColor, LayoutOptions.StartAndExpand, GrainTypeNextButtonClicked);
			var grainTypeButtons = MakeGrid (new[] { 1.0, 1.0 }, null);
			Place (grainTypeButtons, buttonGrainTypeBack, 0, 0);
			Place (grainTypeButtons, buttonGrainTypeNext, 1, 0);
			var grainTypeButtonHolder = new Grid ();
			grainTypeButtonHolder.Children.Add (grainTypeButtons);
			// The arrow pair goes in the narrow column 1 and spans rows 1 to 3, next to the three
			// grain names.
			Place (grainTypeGrid, grainTypeButtonHolder, 1, 1, 3, 1);

			frameGrainType = MakePanel (0, grainTypeGrid);
			// A swipe up runs the same handler as the ▼ button and a swipe down the same as ▲, so
			// a gesture anywhere on the panel steps the grain list like the arrows.
			var swipeUp = new SwipeGestureRecognizer { Direction = SwipeDirection.Up, Threshold = 50 };
			swipeUp.Swiped += GrainTypeNextButtonClicked;
			frameGrainType.GestureRecognizers.Add (swipeUp);
			var swipeDown = new SwipeGestureRecognizer { Direction = SwipeDirection.Down, Threshold = 50 };
			swipeDown.Swiped += GrainTypeBackButtonClicked;
			frameGrainType.GestureRecognizers.Add (swipeDown);

			// Estimated start moisture
			buttonStartMoistureUp = MakeButton ("▲", ValueColor, LayoutOptions.CenterAndExpand, StartMoistureUpButtonClicked);
			labelEstStartMoisture = MakeLabel ("18.5%", NamedSize.Title, ValueColor, LayoutOptions.Center, LayoutOptions.Center);
			buttonStartMoistureDown = MakeButton ("▼", ValueColor, LayoutOptions.CenterAndExpand, StartMoistureDownButtonClicked);
			frameEstStartMoisture = MakePanel (1, MakeStepperGrid ("Est. Start Moisture WB", buttonStartMoistureUp, labelEstStartMoisture, buttonStartMoistureDown));

			// Target moisture
			buttonTargetMoistureUp = MakeButton ("▲", ValueColor, LayoutOptions.CenterAndExpand, TargetMoistureUpButtonClicked);
			labelTargetMoisture = MakeLabel ("8.5%", NamedSize.Title, ValueColor, LayoutOptions.Center, LayoutOptions.Center);
			buttonTargetMoistureDown = MakeButton ("▼", ValueColor, LayoutOptions.CenterAndExpand, TargetMoistureDownButtonClicked);
			frameTargetMoisture = MakePanel (2, MakeStepperGrid ("Target Moisture WB", buttonTargetMoistureUp, labelTargetMoisture, buttonTargetMoistureDown));

			// No rows are defined, so the panels share one row; columns 18, 16 and 16 give the
			// grain panel 36 percent of the width and each moisture panel 32 percent. The children
			// are added directly because MakePanel already set columns 0, 1 and 2.
			Upper = MakeGrid (null, new[] { 18.0, 16.0, 16.0 });
			Upper.Children.Add (frameGrainType);
			Upper.Children.Add (frameEstStartMoisture);
			Upper.Children.Add (frameTargetMoisture);

			// Readings
			var readingsGrid = MakeGrid (new[] { 1.0, 1.0, 1.0, 1.0 }, new[] { 1.0, 1.0 });
			Place (readingsGrid, MakeLabel ("Est. Moisture", NamedSize.Small, Color.Black, LayoutOptions.Start, LayoutOptions.Center), 0, 0);
			Place (readingsGrid, MakeLabel ("Exit Temp DB", NamedSize.Small, Color.Black, LayoutOptions.Start, LayoutOptions.Center), 1, 0);
			Place (readingsGrid, MakeLabel ("Exit RH", NamedSize.Small, Color.Black, LayoutOptions.Start, LayoutOptions.Center), 2, 0);
			Place (readingsGrid, MakeLabel ("Exit SH WB", NamedSize.Small, Color.Black, LayoutOptions.Start, LayoutOptions.Center), 3, 0);

			labelEstMoisture = MakeLabel ("15 % WB", NamedSize.Medium, ValueColor, LayoutOptions.Start, LayoutOptions.Center);
			Place (readingsGrid, labelEstMoisture, 0, 1);
			labelExitTemp = MakeLabel ("23.5 C", NamedSize.Medium, ValueColor, LayoutOptions.Start, LayoutOptions.Center);
			Place (readingsGrid, labelExitTemp, 1, 1);
			labelExitRH = MakeLabel ("58.5 %", NamedSize.Medium, ValueColor, LayoutOptions.Start, LayoutOptions.Center);
			Place (readingsGrid, labelExitRH, 2, 1);
			labelExitSH = MakeLabel ("15.8 g/kg", NamedSize.Medium, ValueColor, LayoutOptions.Start, LayoutOptions.Center);
			Place (readingsGrid, labelExitSH, 3, 1);

			frameReadings = MakePanel (0, readingsGrid);

			// Start weight
			buttonStartWeightUp = MakeButton ("▲", ValueColor, LayoutOptions.CenterAndExpand, StartWeightUpButtonClicked);
			labelStartWeight = MakeLabel ("20", NamedSize.Title, ValueColor, LayoutOptions.Center, LayoutOptions.Center);
			buttonStartWeightDown = MakeButton ("▼", ValueColor, LayoutOptions.CenterAndExpand, StartWeightDownButtonClicked);
			frameStartWeight = MakePanel (1, MakeStepperGrid ("Start Weight Tonnes", buttonStartWeightUp, labelStartWeight, buttonStartWeightDown));

			// Back
			buttonBack = MakeButton ("Back", Color.FromHex ("#C00000"), LayoutOptions.CenterAndExpand, BackButtonClicked);
			// Rows 1:2:1 and columns 1:8:1 put the Back button in the centre cell, half the
			// panel's height and 80 percent of its width.
			var backGrid = MakeGrid (new[] { 1.0, 2.0, 1.0 }, new[] { 1.0, 8.0, 1.0 });
			Place (backGrid, buttonBack, 1, 1);
			frameBack = MakePanel (2, backGrid);

			// Columns 52, 30 and 18 out of 100 set the lower panel widths directly as percentages.
			Lower = MakeGrid (null, new[] { 52.0, 30.0, 18.0 });
			Lower.Children.Add (frameReadings);
			Lower.Children.Add (frameStartWeight);
			Lower.Children.Add (frameBack);

			// Page layout
			var root = MakeGrid (new[] { 10.0, 10.0, 40.0, 40.0 }, null);
			root.VerticalOptions = LayoutOptions.FillAndExpand;
			root.HorizontalOptions = LayoutOptions.FillAndExpand;
			Place (root, titleBar, 0, 0);
			Place (root, labelStorageNumber, 1, 0);
			// The number and the name share row 1; the number is aligned to the start and the name
			// is centred, so both show side by side in the same cell.
			Place (root, labelStorageName, 1, 0);
			Place (root, Upper, 2, 0);
			Place (root, Lower, 3, 0);

			Content = new StackLayout {
				Padding = new Thickness (5),
				BackgroundColor = Color.White,
				Children = { root }
			};
		}

		static Grid MakeStepperGrid (string title, Button up, Label value, Button down)
		{
			// Rows 0.75, 1.9 and 1.9 keep the caption short; the value spans rows 1 and 2 in
			// column 0, while the up and down buttons stack in column 1.
			var grid = MakeGrid (new[] { 0.75, 1.9, 1.9 }, new[] { 1.0, 1.0 });
			Place (grid, MakeLabel (title, NamedSize.Small, Color.Black, LayoutOptions.Center, LayoutOptions.Start), 0, 0, 1, 2);
			Place (grid, up, 1, 1);
			Place (grid, value, 1, 0, 2, 1);
			Place (grid, down, 2, 1);
			return grid;
		}

		/// <summary>
		/// Only the column is set, so the caller must add the frame to a grid whose single row and
		/// column count include that index.
		/// </summary>
		static Frame MakePanel (int column, View content)
		{
			var frame = new Frame {
				Padding = new Thickness (2),
				BackgroundColor = PanelColor,
				Content = content
			};
			Grid.SetColumn (frame, column);
			return frame;
		}

		/// <summary>
		/// Weights are relative: new[] { 1.0, 2.0, 1.0 } gives 25, 50 and 25 percent. A null array
		/// adds no definitions for that direction, leaving the grid one default row or column
		/// there.
		/// </summary>
		static Grid MakeGrid (double[] rowStars, double[] columnStars)
		{
			var grid = new Grid ();
			if (rowStars != null)
				foreach (var star in rowStars)
					grid.RowDefinitions.Add (new RowDefinition { Height = new GridLength (star, GridUnitType.Star) });
			if (columnStars != null)
				foreach (var star in columnStars)
					grid.ColumnDefinitions.Add (new ColumnDefinition { Width = new GridLength (star, GridUnitType.Star) });
			return grid;
		}

		/// <summary>
		/// Row comes before column, the reverse of x and y, and a span of 1 or less leaves the
		/// default span of 1.
		/// </summary>
		static void Place (Grid grid, View view, int row, int column, int rowSpan = 1, int columnSpan = 1)
		{
			// The attached properties are set before the child is added, so the grid sees the
			// final position when it takes the child.
			Grid.SetRow (view, row);
			Grid.SetColumn (view, column);
			if (rowSpan > 1)
				Grid.SetRowSpan (view, rowSpan);
			if (columnSpan > 1)
				Grid.SetColumnSpan (view, columnSpan);
			grid.Children.Add (view);
		}

		/// <summary>
		/// Every label is bold, and the named size is turned into a point size for the current
		/// platform.
		/// </summary>
		static Label MakeLabel (string text, NamedSize size, Color textColor, LayoutOptions horizontal, LayoutOptions vertical)
		{
			return new Label {
				FontAttributes = FontAttributes.Bold,
				FontSize = Device.GetNamedSize (size, typeof(Label)),
				Text = text,
				TextColor = textColor,
				HorizontalOptions = horizontal,
				VerticalOptions = vertical
			};
		}

		/// <summary>
		/// HeightRequest 2000 makes the button fill its row height, so the vertical option mainly
		/// decides where any leftover space goes; the handler passed in becomes its Clicked
		/// subscriber.
		/// </summary>
		static Button MakeButton (string text, Color textColor, LayoutOptions vertical, EventHandler clicked)
		{
			var button = new Button {
				FontAttributes = FontAttributes.Bold,
				FontSize = Device.GetNamedSize (NamedSize.Medium, typeof(Button)),
				HeightRequest = 2000,
				Text = text,
				TextColor = textColor,
				BorderColor = Color.Black,
				BorderWidth = 1,
				VerticalOptions = vertical
			};
			button.Clicked += clicked;
			return button;
		}
	}
}

/*
 * Builds the storage settings page in code: a padded white stack holding a five-row, three-column
 * star grid of framed panels for operating mode, drying settings, fan capacities, fan run time,
 * start delay and back. Label and button fields keep the controls for later updates, and their
 * taps, clicks and swipes route to the page's handlers.
 */
using System.Dynamic;
using System.Security;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GS7000
{
    public partial class StorageSettingsPage : ContentPage
    {
        private Label titleBar;
        private Label labelStorageNumber;
        private Label labelStorageName;
        /// <summary>
        /// Swiping up on this panel acts like the down-arrow next button, and swiping down acts
        /// like the up-arrow back button.
        /// </summary>
        private Frame frameMode;
        private Label labelOpModeTop;
        private Button buttonOpModeCentre;
        private Label labelOpModeBottom;
        private Button buttonModeBack;
        private Button buttonModeNext;
        private Frame frameDryingSettings;
        private Button buttonSPDrying;
        private Button buttonDiffDrying;
        private Frame frameSettings;
        private Label labelDryingFlowRate;
        private Label labelCoolingFlowRate;
        private Label labelRHOverride;
        private Frame frameFanRunTime;
        private Label labelFanHours;
        private Button buttonZeroFanHours;
        private Frame frameStartDelay;
        private Button buttonSDUp;
        private Label labelStartDelay;
        private Button buttonSDDown;
        private Frame frameBack;
        private Button buttonBack;

        /// <summary>
        /// Star rows 10/10/45/15/20 total 100, so each row takes that percentage of the grid's
        /// height; for example, the panel row gets 45%.
        /// </summary>
        private void InitializeComponent()
        {
            var valueColor = Color.FromRgb(0, 0, 192);
            var panelColor = Color.FromRgb(215, 234, 249);
            double smallLabel = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            double titleLabel = Device.GetNamedSize(NamedSize.Title, typeof(Label));
            double mediumButton = Device.GetNamedSize(NamedSize.Medium, typeof(Button));

            var pageLayout = new StackLayout
            {
                Padding = new Thickness(5, 5, 5, 5),
                BackgroundColor = Color.White
            };

            var mainGrid = new Grid { VerticalOptions = LayoutOptions.FillAndExpand };
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(10, GridUnitType.Star) });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(10, GridUnitType.Star) });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(45, GridUnitType.Star) });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(15, GridUnitType.Star) });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20, GridUnitType.Star) });
            mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(35, GridUnitType.Star) });
            mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30, GridUnitType.Star) });
            mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30, GridUnitType.Star) });

            // Title bar
            titleBar = new Label
            {
                BackgroundColor = Color.FromRgb(0, 0, 128),
                FontAttributes = FontAttributes.Bold,
                FontSize = smallLabel,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                Text = "Storage Settings",
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(titleBar, 0);
            Grid.SetColumnSpan(titleBar, 3);
            mainGrid.Children.Add(titleBar);

            labelStorageNumber = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = titleLabel,
                HorizontalOptions = LayoutOptions.Start,
                HorizontalTextAlignment = TextAlignment.Start,
                Text = "2",
                TextColor = Color.Black,
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetRow(labelStorageNumber, 1);
            Grid.SetColumn(labelStorageNumber, 0);
            mainGrid.Children.Add(labelStorageNumber);

            labelStorageName = new Label
            {
                BackgroundColor = Color.White,
                FontAttributes = FontAttributes.Bold,
                FontSize = titleLabel,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = "Storage 4 Settings",
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(labelStorageName, 1);
            Grid.SetColumnSpan(labelStorageName, 3);
            var storageNameTap = new TapGestureRecognizer();
            storageNameTap.Tapped += labelStorageNameTapped;
            labelStorageName.GestureRecognizers.Add(storageNameTap);
            mainGrid.Children.Add(labelStorageName);

            // Operating mode
            frameMode = new Frame
            {
                Padding = new Thickness(3, 0, 3, 3),
                BackgroundColor = panelColor
            };
            Grid.SetRow(frameMode, 2);
            Grid.SetColumn(frameMode, 0);
            var swipeUp = new SwipeGestureRecognizer { Direction = SwipeDirection.Up };
            swipeUp.Swiped += ModeNextButtonClicked;
            swipeUp.Threshold = 50;
            frameMode.GestureRecognizers.Add(swipeUp);
            var swipeDown = new SwipeGestureRecognizer { Direction = SwipeDirection.Down };
            swipeDown.Swiped += ModeBackButtonClicked;
            swipeDown.Threshold = 50;
            frameMode.GestureRecognizers.Add(swipeDown);

            var modeGrid = new Grid();
            modeGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1.1, GridUnitType.Star) });
            modeGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1.8, GridUnitType.Star) });
            modeGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(2.3, GridUnitType.Star) });
            modeGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1.8, GridUnitType.Star) });
            modeGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(4, GridUnitType.Star) });
            modeGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var modeCaption = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = smallLabel,
                HorizontalOptions = LayoutOptions.Center,
                Text = "Operating Mode",
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetRow(modeCaption, 0);
            Grid.SetColumnSpan(modeCaption, 2);
            modeGrid.Children.Add(modeCaption);

            labelOpModeTop = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = smallLabel,
                HorizontalOptions = LayoutOptions.Start,
                Text = "Auto",
                TextColor = Color.Gray,
                VerticalOptions = LayoutOptions.End
            };
            Grid.SetRow(labelOpModeTop, 1);
            modeGrid.Children.Add(labelOpModeTop);

            buttonOpModeCentre = new Button
            {
                Padding = new Thickness(1),
                FontAttributes = FontAttributes.Bold,
                FontSize = mediumButton,
                HeightRequest = 2000,
                WidthRequest = 2000,
                Text = "Auto Continuous",
                TextColor = valueColor,
                BorderColor = Color.Black,
                BorderWidth = 1,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            buttonOpModeCentre.Clicked += LabelOpModeCentreTapped;
            Grid.SetRow(buttonOpModeCentre, 2);
            modeGrid.Children.Add(buttonOpModeCentre);

            labelOpModeBottom = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = smallLabel,
                HorizontalOptions = LayoutOptions.Start,
                Text = "Auto Purge",
                TextColor = Color.Gray,
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetRow(labelOpModeBottom, 3);
            modeGrid.Children.Add(labelOpModeBottom);

            var modeArrowsHolder = new Grid();
            Grid.SetColumn(modeArrowsHolder, 1);
            Grid.SetRow(modeArrowsHolder, 1);
            Grid.SetRowSpan(modeArrowsHolder, 3);

            var modeArrowsGrid = new Grid();
            modeArrowsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            modeArrowsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            buttonModeBack = new Button
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = mediumButton,
                HeightRequest = 2000,
                Text = "▲",
                TextColor = valueColor,
                BorderColor = Color.Black,
                BorderWidth = 1,
                VerticalOptions = LayoutOptions.EndAndExpand
            };
            buttonModeBack.Clicked += ModeBackButtonClicked;
            Grid.SetRow(buttonModeBack, 0);
            modeArrowsGrid.Children.Add(buttonModeBack);

            buttonModeNext = new Button
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = mediumButton,
                HeightRequest = 2000,
                Text = "▼",
                TextColor = valueColor,
                BorderColor = Color.Black,
                BorderWidth = 1,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            buttonModeNext.Clicked += ModeNextButtonClicked;
            Grid.SetRow(buttonModeNext, 1);
            modeArrowsGrid.Children.Add(buttonModeNext);

            modeArrowsHolder.Children.Add(modeArrowsGrid);
            modeGrid.Children.Add(modeArrowsHolder);
            frameMode.Content = modeGrid;
            mainGrid.Children.Add(frameMode);

            // Drying settings
            frameDryingSettings = new Frame
            {
                Padding = new Thickness(3, 0, 3, 3),
                BackgroundColor = panelColor
            };
            Grid.SetRow(frameDryingSettings, 2);
            Grid.SetColumn(frameDryingSettings, 1);

            var dryingGrid = new Grid();
            dryingGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            dryingGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(3, GridUnitType.Star) });
            dryingGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(3, GridUnitType.Star) });
            dryingGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            dryingGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) });
            dryingGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var dryingCaption = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = smallLabel,
                HorizontalOptions = LayoutOptions.Center,
                Text = "Drying Settings",
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetRow(dryingCaption, 0);
            Grid.SetColumn(dryingCaption, 1);
            dryingGrid.Children.Add(dryingCaption);

            buttonSPDrying = new Button
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = mediumButton,
                HeightRequest = 2000,
                Text = "Set Point Drying",
                TextColor = valueColor,
                BorderColor = Color.Black,
                BorderWidth = 1,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            buttonSPDrying.Clicked += SPDryingButtonClicked;
            Grid.SetRow(buttonSPDrying, 1);
            Grid.SetColumn(buttonSPDrying, 1);
            dryingGrid.Children.Add(buttonSPDrying);

            buttonDiffDrying = new Button
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = mediumButton,
                HeightRequest = 2000,
                Text = "Differential Drying",
                TextColor = valueColor,
                BorderColor = Color.Black,
                BorderWidth = 1,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            buttonDiffDrying.Clicked += DiffDryingButtonClicked;
            Grid.SetRow(buttonDiffDrying, 2);
            Grid.SetColumn(buttonDiffDrying, 1);
            dryingGrid.Children.Add(buttonDiffDrying);

            frameDryingSettings.Content = dryingGrid;
            mainGrid.Children.Add(frameDryingSettings);

            // Fan capacities and humidity override
            frameSettings = new Frame
            {
                Padding = new Thickness(0, 0, 0, 0),
                BackgroundColor = panelColor
            };
            Grid.SetRow(frameSettings, 2);
            Grid.SetRowSpan(frameSettings, 2);
            Grid.SetColumn(frameSettings, 2);

            var settingsGrid = new Grid();
            settingsGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.8, GridUnitType.Star) });
            settingsGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1.2, GridUnitType.Star) });
            settingsGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.8, GridUnitType.Star) });
            settingsGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1.2, GridUnitType.Star) });
            settingsGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.8, GridUnitType.Star) });
            settingsGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1.2, GridUnitType.Star) });

            var dryingFanCaption = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = smallLabel,
                HorizontalOptions = LayoutOptions.Center,
                Text = "Drying Fan Capacity",
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetRow(dryingFanCaption, 0);
            settingsGrid.Children.Add(dryingFanCaption);

            labelDryingFlowRate = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = titleLabel,
                HorizontalOptions = LayoutOptions.Center,
                Text = "15 litre/s/t",
                TextColor = valueColor,
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetRow(labelDryingFlowRate, 1);
            settingsGrid.Children.Add(labelDryingFlowRate);

            var coolingFanCaption = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = smallLabel,
                HorizontalOptions = LayoutOptions.Center,
                Text = "Cooling Fan Capacity",
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetRow(coolingFanCaption, 2);
            settingsGrid.Children.Add(coolingFanCaption);

            labelCoolingFlowRate = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = titleLabel,
                HorizontalOptions = LayoutOptions.Center,
                Text = "15 litre/s/t",
                TextColor = valueColor,
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetRow(labelCoolingFlowRate, 3);
            settingsGrid.Children.Add(labelCoolingFlowRate);

            var rhOverrideCaption = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = smallLabel,
                HorizontalOptions = LayoutOptions.Center,
                Text = "Cooling RH Override",
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetRow(rhOverrideCaption, 4);
            settingsGrid.Children.Add(rhOverrideCaption);

            labelRHOverride = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = titleLabel,
                HorizontalOptions = LayoutOptions.Center,
                Text = "89%",
                TextColor = valueColor,
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetRow(labelRHOverride, 5);
            settingsGrid.Children.Add(labelRHOverride);

            frameSettings.Content = settingsGrid;
            mainGrid.Children.Add(frameSettings);

            // Fan run time
            frameFanRunTime = new Frame
            {
                Padding = new Thickness(2),
                BackgroundColor = panelColor
            };
            Grid.SetRow(frameFanRunTime, 3);
            Grid.SetRowSpan(frameFanRunTime, 2);
            Grid.SetColumn(frameFanRunTime, 0);

            var fanRunTimeGrid = new Grid();
            fanRunTimeGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.8, GridUnitType.Star) });
            fanRunTimeGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.8, GridUnitType.Star) });
            fanRunTimeGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1.4, GridUnitType.Star) });
            fanRunTimeGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            fanRunTimeGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            fanRunTimeGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            var fanRunTimeCaption = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = smallLabel,
                HorizontalOptions = LayoutOptions.Center,
                Text = "Fan Run Time",
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetRow(fanRunTimeCaption, 0);
            Grid.SetColumn(fanRunTimeCaption, 0);
            Grid.SetColumnSpan(fanRunTimeCaption, 3);
            fanRunTimeGrid.Children.Add(fanRunTimeCaption);

            labelFanHours = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = titleLabel,
                HorizontalOptions = LayoutOptions.Center,
                Text = "9999999.9",
                TextColor = valueColor,
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetRow(labelFanHours, 1);
            Grid.SetColumn(labelFanHours, 0);
            Grid.SetColumnSpan(labelFanHours, 3);
            fanRunTimeGrid.Children.Add(labelFanHours);

            buttonZeroFanHours = new Button
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = mediumButton,
                HeightRequest = 2000,
                Text = "Zero",
                TextColor = valueColor,
                BorderColor = Color.Black,
                BorderWidth = 1,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            buttonZeroFanHours.Clicked += ZeroButtonClicked;
            Grid.SetRow(buttonZeroFanHours, 2);
            Grid.SetColumn(buttonZeroFanHours, 1);
            fanRunTimeGrid.Children.Add(buttonZeroFanHours);

            frameFanRunTime.Content = fanRunTimeGrid;
            mainGrid.Children.Add(frameFanRunTime);

            // Start delay
            frameStartDelay = new Frame
            {
                Padding = new Thickness(2),
                BackgroundColor = panelColor
            };
            Grid.SetRow(frameStartDelay, 3);
            Grid.SetRowSpan(frameStartDelay, 2);
            Grid.SetColumn(frameStartDelay, 1);

            var startDelayGrid = new Grid();
            startDelayGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.75, GridUnitType.Star) });
            startDelayGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1.9, GridUnitType.Star) });
            startDelayGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1.9, GridUnitType.Star) });
            startDelayGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            startDelayGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var startDelayCaption = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = smallLabel,
                HorizontalOptions = LayoutOptions.Center,
                Text = "Start Delay (s)",
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetRow(startDelayCaption, 0);
            Grid.SetColumnSpan(startDelayCaption, 2);
            startDelayGrid.Children.Add(startDelayCaption);

            buttonSDUp = new Button
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = mediumButton,
                HeightRequest = 2000,
                Text = "▲",
                TextColor = valueColor,
                BorderColor = Color.Black,
                BorderWidth = 1,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            buttonSDUp.Clicked += UpButtonClicked;
            Grid.SetRow(buttonSDUp, 1);
            Grid.SetColumn(buttonSDUp, 1);
            startDelayGrid.Children.Add(buttonSDUp);

            labelStartDelay = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = titleLabel,
                HorizontalOptions = LayoutOptions.Center,
                Text = "60",
                TextColor = valueColor,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(labelStartDelay, 1);
            Grid.SetColumn(labelStartDelay, 0);
            Grid.SetRowSpan(labelStartDelay, 2);
            startDelayGrid.Children.Add(labelStartDelay);

            buttonSDDown = new Button
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = mediumButton,
                HeightRequest = 2000,
                Text = "▼",
                TextColor = valueColor,
                BorderColor = Color.Black,
                BorderWidth = 1,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            buttonSDDown.Clicked += DownButtonClicked;
            Grid.SetRow(buttonSDDown, 2);
            Grid.SetColumn(buttonSDDown, 1);
            startDelayGrid.Children.Add(buttonSDDown);

            frameStartDelay.Content = startDelayGrid;
            mainGrid.Children.Add(frameStartDelay);

            // Back
            frameBack = new Frame
            {
                Padding = new Thickness(2),
                BackgroundColor = panelColor
            };
            Grid.SetRow(frameBack, 4);
            Grid.SetColumn(frameBack, 2);

            var backGrid = new Grid();
            backGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            backGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(10, GridUnitType.Star) });
            backGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            backGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            backGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            backGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            buttonBack = new Button
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = mediumButton,
                HeightRequest = 2000,
                Text = "Back",
                TextColor = Color.FromRgb(192, 0, 0),
                BorderColor = Color.Black,
                BorderWidth = 1,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            buttonBack.Clicked += BackButtonClicked;
            Grid.SetRow(buttonBack, 1);
            Grid.SetRowSpan(buttonBack, 2);
            Grid.SetColumn(buttonBack, 1);
            backGrid.Children.Add(buttonBack);

            frameBack.Content = backGrid;
            mainGrid.Children.Add(frameBack);

            pageLayout.Children.Add(mainGrid);
            Content = pageLayout;
        }
    }
}

/*
 * Builds the overview page in code rather than XAML. InitializeComponent stacks a three-row grid
 * inside a white padded layout: a title bar, a 4-by-2 grid of eight storage tiles, and a row of
 * three navigation buttons. Each named element is registered in a NameScope attached to the page,
 * so it can be looked up by name. CreateStorageFrame builds each tile and passes back its four
 * labels through out parameters, which fill the per-tile fields. Tile taps and button clicks are
 * wired to handlers defined elsewhere in this partial class.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
namespace GS7000
{
    public partial class OverviewPage : ContentPage
    {
        /// <summary>
        /// These references are assigned only inside InitializeComponent and stay null until it has
        /// run.
        /// </summary>
        private Label titleBar;
        private Frame Frame1;
        private Frame Frame2;
        private Frame Frame3;
        private Frame Frame4;
        private Frame Frame5;
        private Frame Frame6;
        private Frame Frame7;
        private Frame Frame8;
        private Label labelStorageNumber1;
        private Label labelStorageNumber2;
        private Label labelStorageNumber3;
        private Label labelStorageNumber4;
        private Label labelStorageNumber5;
        private Label labelStorageNumber6;
        private Label labelStorageNumber7;
        private Label labelStorageNumber8;
        private Label labelStorageName1;
        private Label labelStorageName2;
        private Label labelStorageName3;
        private Label labelStorageName4;
        private Label labelStorageName5;
        private Label labelStorageName6;
        private Label labelStorageName7;
        private Label labelStorageName8;
        private Label labelStorageMode1;
        private Label labelStorageMode2;
        private Label labelStorageMode3;
        private Label labelStorageMode4;
        private Label labelStorageMode5;
        private Label labelStorageMode6;
        private Label labelStorageMode7;
        private Label labelStorageMode8;
        private Label labelStorageHours1;
        private Label labelStorageHours2;
        private Label labelStorageHours3;
        private Label labelStorageHours4;
        private Label labelStorageHours5;
        private Label labelStorageHours6;
        private Label labelStorageHours7;
        private Label labelStorageHours8;
        private Button buttonPrevious;
        private Button buttonBack;
        private Button buttonNext;

        private static readonly Color TitleBarColor = Color.FromRgb(0, 0, 128);
        private static readonly Color FrameColor = Color.FromRgb(215, 234, 249);
        private static readonly Color StorageNumberColor = Color.FromRgb(0, 0, 192);
        private static readonly Color ButtonColor = Color.FromRgb(192, 192, 192);
        private static readonly Color BackButtonTextColor = Color.FromRgb(192, 0, 0);

        /// <summary>
        /// The main grid's star rows split the height in the ratio 10:76:14, so the tiles get about
        /// three quarters of it. The name scope is attached to the page before any element is
        /// registered in it.
        /// </summary>
        private void InitializeComponent()
        {
            var nameScope = new NameScope();
            NameScope.SetNameScope(this, nameScope);

            var pageLayout = new StackLayout
            {
                Padding = new Thickness(5, 5, 5, 5),
                BackgroundColor = Color.White
            };

            var mainGrid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(10, GridUnitType.Star) });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(76, GridUnitType.Star) });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(14, GridUnitType.Star) });

            titleBar = new Label
            {
                BackgroundColor = TitleBarColor,
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                Text = "Storage Overview",
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            };
            RegisterElement(nameScope, "titleBar", titleBar);
            Grid.SetRow(titleBar, 0);
            mainGrid.Children.Add(titleBar);

            var storageGrid = new Grid();
            Grid.SetRow(storageGrid, 1);
            for (int row = 0; row < 4; row++)
            {
                storageGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            }
            storageGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            storageGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            Frame1 = CreateStorageFrame(nameScope, storageGrid, 1, out labelStorageNumber1, out labelStorageName1, out labelStorageMode1, out labelStorageHours1);
            Frame2 = CreateStorageFrame(nameScope, storageGrid, 2, out labelStorageNumber2, out labelStorageName2, out labelStorageMode2, out labelStorageHours2);
            Frame3 = CreateStorageFrame(nameScope, storageGrid, 3, out labelStorageNumber3, out labelStorageName3, out labelStorageMode3, out labelStorageHours3);
            Frame4 = CreateStorageFrame(nameScope, storageGrid, 4, out labelStorageNumber4, out labelStorageName4, out labelStorageMode4, out labelStorageHours4);
            Frame5 = CreateStorageFrame(nameScope, storageGrid, 5, out labelStorageNumber5, out labelStorageName5, out labelStorageMode5, out labelStorageHours5);
            Frame6 = CreateStorageFrame(nameScope, storageGrid, 6, out labelStorageNumber6, out labelStorageName6, out labelStorageMode6, out labelStorageHours6);
            Frame7 = CreateStorageFrame(nameScope, storageGrid, 7, out labelStorageNumber7, out labelStorageName7, out labelStorageMode7, out labelStorageHours7);
            Frame8 = CreateStorageFrame(nameScope, storageGrid, 8, out labelStorageNumber8, out labelStorageName8, out labelStorageMode8, out labelStorageHours8);
            mainGrid.Children.Add(storageGrid);

            var buttonGrid = new Grid();
            Grid.SetRow(buttonGrid, 2);
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            buttonPrevious = CreateNavigationButton(0, "< Previous", StorageNumberColor);
            buttonPrevious.Clicked += PreviousButtonClicked;
            RegisterElement(nameScope, "buttonPrevious", buttonPrevious);
            buttonGrid.Children.Add(buttonPrevious);

            buttonBack = CreateNavigationButton(1, "Back", BackButtonTextColor);
            buttonBack.Clicked += BackButtonClicked;
            RegisterElement(nameScope, "buttonBack", buttonBack);
            buttonGrid.Children.Add(buttonBack);

            buttonNext = CreateNavigationButton(2, "Next >", StorageNumberColor);
            buttonNext.Clicked += NextButtonClicked;
            RegisterElement(nameScope, "buttonNext", buttonNext);
            buttonGrid.Children.Add(buttonNext);

            mainGrid.Children.Add(buttonGrid);

            pageLayout.Children.Add(mainGrid);
            Content = pageLayout;
        }

        /// <summary>
        /// Expects number from 1 to 8. Eight tiles fill the four rows and two columns of
        /// storageGrid exactly.
        /// </summary>
        private Frame CreateStorageFrame(INameScope nameScope, Grid storageGrid, int number, out Label numberLabel, out Label nameLabel, out Label modeLabel, out Label hoursLabel)
        {
            var frame = new Frame
            {
                Padding = new Thickness(5, 2, 5, 2),
                BackgroundColor = FrameColor
            };
            // With StyleId still null, this first gives the frame a StyleId such as "Frame3".
            RegisterElement(nameScope, "Frame" + number, frame);
            // Overwrites that StyleId with the bare digit, so frame 3 ends up with "3".
            frame.StyleId = number.ToString();
            // Tiles fill left to right, then top to bottom. For number 5: row (5-1)/2 = 2, column
            // (5-1)%2 = 0. For number 8: row 3, column 1.
            Grid.SetRow(frame, (number - 1) / 2);
            Grid.SetColumn(frame, (number - 1) % 2);

            // Every tile uses the same FrameTapped handler, so the handler can only tell tiles
            // apart by the sender.
            var tapRecognizer = new TapGestureRecognizer();
            tapRecognizer.Tapped += FrameTapped;
            frame.GestureRecognizers.Add(tapRecognizer);

            // The tile's grid has one column. Labels that share a row are kept apart only by their
            // Start, Center and End horizontal options.
            var frameGrid = new Grid();
            frameGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            frameGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            numberLabel = CreateStorageLabel(0, LayoutOptions.Start, number.ToString(), StorageNumberColor);
            numberLabel.HorizontalTextAlignment = TextAlignment.Start;
            RegisterElement(nameScope, "labelStorageNumber" + number, numberLabel);
            frameGrid.Children.Add(numberLabel);

            nameLabel = CreateStorageLabel(0, LayoutOptions.Center, "Storage " + number, StorageNumberColor);
            RegisterElement(nameScope, "labelStorageName" + number, nameLabel);
            frameGrid.Children.Add(nameLabel);

            modeLabel = CreateStorageLabel(1, LayoutOptions.Start, "Auto Continuous", Color.Black);
            RegisterElement(nameScope, "labelStorageMode" + number, modeLabel);
            frameGrid.Children.Add(modeLabel);

            // The hours label's initial text is replaced only if other code sets it.
            hoursLabel = CreateStorageLabel(1, LayoutOptions.End, "999999:59", Color.Black);
            RegisterElement(nameScope, "labelStorageHours" + number, hoursLabel);
            frameGrid.Children.Add(hoursLabel);

            frame.Content = frameGrid;
            storageGrid.Children.Add(frame);
            return frame;
        }

        /// <summary>
        /// Sets only the row. The column stays at the default 0, which is the frame grid's single
        /// column.
        /// </summary>
        private static Label CreateStorageLabel(int row, LayoutOptions horizontalOptions, string text, Color textColor)
        {
            var label = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalOptions = horizontalOptions,
                Text = text,
                TextColor = textColor,
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetRow(label, row);
            return label;
        }

        private static Button CreateNavigationButton(int column, string text, Color textColor)
        {
            // HeightRequest is set far above what a button row can hold, so the final height is
            // limited by the space the grid gives it.
            var button = new Button
            {
                Margin = new Thickness(0),
                BackgroundColor = ButtonColor,
                BorderColor = Color.Black,
                BorderWidth = 1,
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Button)),
                HeightRequest = 2000,
                Text = text,
                TextColor = textColor,
                VerticalOptions = LayoutOptions.Center
            };
            // Columns 0, 1 and 2 match the three star columns of buttonGrid, giving each button an
            // equal width.
            Grid.SetColumn(button, column);
            return button;
        }

        /// <summary>
        /// Registers the name in the scope. An existing StyleId is kept, so a value set before this
        /// call is not overwritten.
        /// </summary>
        private static void RegisterElement(INameScope nameScope, string name, Element element)
        {
            nameScope.RegisterName(name, element);
            if (element.StyleId == null)
            {
                element.StyleId = name;
            }
        }
    }
}

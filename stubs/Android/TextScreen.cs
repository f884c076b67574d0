// Stand-in for Xamarin.Forms' Android renderers: FormsAppCompatActivity shows the app on a
// text screen. Each command (show, tap, select, swipe, type, accept, cancel, back) acts on the
// element of the current page that a field of the page holds, and the page is then printed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// LoadApplication here only wraps the application in a TextScreen, exposed as Screen. In
    /// Xamarin.Forms it also sets up the Android platform and renders MainPage as native views.
    /// </summary>
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        public TextScreen Screen { get; private set; }

        protected void LoadApplication(Application application)
        {
            Screen = new TextScreen(application);
        }
    }

    public class TextScreen
    {
        readonly Application application;
        Page shown;
        AlertArguments alert;

        internal TextScreen(Application application)
        {
            this.application = application;
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, OnAlert);
            if (application.MainPage is NavigationPage navigation)
            {
                navigation.Pushed += (sender, args) => ShowCurrentPage();
                navigation.Popped += (sender, args) => ShowCurrentPage();
                navigation.PoppedToRoot += (sender, args) => ShowCurrentPage();
            }
            application.SendStart();
            ShowCurrentPage();
            MainThread.Post(() => Console.WriteLine(Render()));
        }

        Page CurrentPage => application.MainPage is NavigationPage navigation ? navigation.CurrentPage : application.MainPage;

        // Appearing and Disappearing, as the renderers send them when the page on top changes.
        void ShowCurrentPage()
        {
            if (CurrentPage == shown)
                return;
            shown?.SendDisappearing();
            shown = CurrentPage;
            shown.IsPlatformEnabled = true;
            shown.SendAppearing();
        }

        /// <summary>
        /// Xamarin.Forms' Android platform answers this message with a native dialog. Here the
        /// alert is only printed, and its result waits for an accept or cancel command.
        /// </summary>
        void OnAlert(Page page, AlertArguments arguments)
        {
            Element owner = page;
            while (owner.Parent != null)
                owner = owner.Parent;
            if (owner != application)
                return;
            alert = arguments;
            Console.WriteLine($"alert: {arguments.Title} | {arguments.Message} [{arguments.Accept}/{arguments.Cancel}]");
        }

        // Carries out one command line; the page is printed once the work it queued has run.
        public void Run(string line)
        {
            var words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            string error = words.Length == 0 ? null : Execute(words);
            if (error != null)
                Console.WriteLine(error);
            MainThread.Post(() => Console.WriteLine(Render()));
        }

        string Execute(string[] words)
        {
            switch (words[0])
            {
                case "show":
                    return null;
                case "accept":
                case "cancel":
                    if (alert == null)
                        return "no alert is open";
                    var answered = alert;
                    alert = null;
                    answered.SetResult(words[0] == "accept");
                    return null;
                // When no page handles the back press, this stub ends the whole process. On
                // Android the press instead goes on to the activity's default back handling.
                case "back":
                    if (!application.MainPage.SendBackButtonPressed())
                        Environment.Exit(0);
                    return null;
            }
            if (words.Length < 2)
                return "usage: " + words[0] + " NAME";
            var element = Find(words[1]);
            if (element == null)
                return "no element named " + words[1] + " on " + CurrentPage.GetType().Name;
            string argument = words.Length > 2 ? words[2] : "";
            switch (words[0])
            {
                case "tap":
                    if (element is Button button)
                    {
                        if (!button.IsEnabled)
                            return words[1] + " is disabled";
                        ((IButtonController)button).SendClicked();
                        return null;
                    }
                    var taps = Recognizers<TapGestureRecognizer>(element);
                    foreach (var tap in taps)
                        tap.SendTapped((View)element);
                    return taps.Any() ? null : words[1] + " takes no tap";
                case "select":
                    if (!(element is ListView list))
                        return words[1] + " is no ListView";
                    int row = Items(list).ToList().FindIndex(i => i?.ToString() == argument);
                    if (row < 0)
                        return "no item " + argument + " in " + words[1];
                    list.NotifyRowTapped(row, null);
                    return null;
                case "swipe":
                    if (!Enum.TryParse(argument, true, out SwipeDirection direction))
                        return "usage: swipe NAME up|down";
                    var swipes = Recognizers<SwipeGestureRecognizer>(element).Where(s => s.Direction == direction).ToList();
                    foreach (var swipe in swipes)
                        swipe.SendSwiped((View)element, direction);
                    return swipes.Any() ? null : words[1] + " takes no swipe " + argument;
                case "type":
                    if (!(element is Entry entry))
                        return words[1] + " is no Entry";
                    entry.Text = argument;
                    ((IEntryController)entry).SendCompleted();
                    return null;
            }
            return "unknown command: " + words[0];
        }

        static List<T> Recognizers<T>(Element element) =>
            element is View view ? view.GestureRecognizers.OfType<T>().ToList() : new List<T>();

        static IEnumerable<object> Items(ListView list) => (list.ItemsSource ?? new object[0]).Cast<object>();

        // The page's fields name its elements: x:Name in XAML, or the field a code-built page sets.
        Dictionary<Element, string> Names()
        {
            var names = new Dictionary<Element, string>();
            for (var type = CurrentPage.GetType(); type != typeof(Page); type = type.BaseType)
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (field.GetValue(CurrentPage) is Element element && element != CurrentPage && !names.ContainsKey(element))
                        names[element] = field.Name;
            return names;
        }

        Element Find(string name) => Names().FirstOrDefault(pair => pair.Value == name).Key;

        // The current page: its class, then each element in tree order.
        public string Render()
        {
            var names = Names();
            var lines = new List<string> { CurrentPage.GetType().Name };
            Walk(CurrentPage, names, lines);
            return string.Join(Environment.NewLine, lines);
        }

        static void Walk(Element element, Dictionary<Element, string> names, List<string> lines)
        {
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                if (names.TryGetValue(child, out string name))
                    lines.Add(name + ": " + Describe(child));
                else if (child is Label label)
                    lines.Add(label.Text);
                if (!(child is ListView))
                    Walk(child, names, lines);
            }
        }

        static string Describe(Element element)
        {
            var text = new List<string> { element.GetType().Name };
            switch (element)
            {
                case Label label:
                    text.Add(Quote(label.Text));
                    break;
                case Button button:
                    text.Add(Quote(button.Text));
                    break;
                case Entry entry:
                    text.Add(Quote(entry.Text));
                    break;
                case Image image:
                    text.Add((image.Source as FileImageSource)?.File ?? "");
                    break;
                case ListView list:
                    text.Add("[" + string.Join(", ", Items(list)) + "]");
                    break;
            }
            if (element is VisualElement visual && !visual.IsEnabled)
                text.Add("(disabled)");
            if (element.IsSet(Label.TextColorProperty) && element is Label)
                text.Add("text " + Hex(((Label)element).TextColor));
            if (element.IsSet(Button.TextColorProperty) && element is Button)
                text.Add("text " + Hex(((Button)element).TextColor));
            if (element.IsSet(VisualElement.BackgroundColorProperty))
                text.Add("background " + Hex(((VisualElement)element).BackgroundColor));
            return string.Join(" ", text);
        }

        static string Quote(string text) => "\"" + text + "\"";

        static string Hex(Color color) =>
            color.IsDefault ? "default" : $"#{(int)Math.Round(color.R * 255):X2}{(int)Math.Round(color.G * 255):X2}{(int)Math.Round(color.B * 255):X2}";
    }
}

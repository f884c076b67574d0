using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Controller;
using GS7000.Droid;
using Newtonsoft.Json.Linq;
using Xamarin.Forms.Platform.Android;
using Xunit;

// The apps share one main thread and their loops never stop: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GS7000.Tests
{
    // One start of the app through MainActivity, as the launcher does it, with a controller
    // stand-in, a status file and a device name of its own.
    sealed class AppSession
    {
        static readonly Capture Printed = new Capture();
        static int sessions;

        readonly int printedMark;
        readonly TextScreen screen;
        readonly int port;

        static AppSession()
        {
            Console.SetOut(Printed);
            MainThread.Start();
        }

        AppSession(Action<JObject> status, string bluetoothState, string otherDevices)
        {
            int number = Interlocked.Increment(ref sessions);
            DeviceName = "GS7000-T" + number;
            StatusFile = Path.Combine(Path.GetTempPath(), $"gs7000-status-{Environment.ProcessId}-{number}.json");
            File.Copy(Path.Combine(AppContext.BaseDirectory, "status.json"), StatusFile, true);
            if (status != null)
                EditStatus(status);
            Controller = new ControllerListener(0, StatusFile);
            Controller.Start();
            port = Controller.Port;
            Environment.SetEnvironmentVariable("BLUETOOTH_STATE", bluetoothState);
            Environment.SetEnvironmentVariable("BLUETOOTH_PAIRED", $"{DeviceName}=127.0.0.1:{port};Phone-{number}=127.0.0.1:{port}{otherDevices}");
            printedMark = Printed.Length;
            var activity = new MainActivity();
            MainThread.Invoke(() =>
            {
                activity.PerformCreate(null);
                return 0;
            });
            screen = activity.Screen;
        }

        public ControllerListener Controller { get; private set; }
        public string DeviceName { get; }
        public string StatusFile { get; }

        public static AppSession Launch(Action<JObject> status = null, string bluetoothState = "on", string otherDevices = "") =>
            new AppSession(status, bluetoothState, otherDevices);

        // Started, connected, and showing the controller's first status on the dashboard.
        public static AppSession Connected(Action<JObject> status = null)
        {
            var session = Launch(status);
            session.Run("select deviceListView " + session.DeviceName);
            session.WaitFor(page => page.StartsWith("MainPage") && page.Contains("labelComms: Label \"Comms OK\""));
            return session;
        }

        // Several commands run in one turn of the main thread, with no loop pass between them.
        public void Run(params string[] commands) => MainThread.Invoke(() =>
        {
            foreach (var command in commands)
                screen.Run(command);
            return 0;
        });

        // The lines the controller received, less the dashboard's heartbeat and battery lines.
        public List<string> Sent => Controller.Received.Where(line => line != "status,1,none" && !line.StartsWith("battery,")).ToList();

        // Waits until the controller has received the line the given number of times.
        public void WaitForSent(string line, int times = 2) =>
            Until(() => Sent, lines => lines.Count(l => l == line) >= times, line);

        public string Page => MainThread.Invoke(() => screen.Render());

        // What the app printed since it started: toasts, alerts, started activities.
        public string Output => Printed.Since(printedMark);

        public string WaitFor(Func<string, bool> condition) =>
            Until(() => Page, condition, "page");

        public string WaitForOutput(string text) =>
            Until(() => Output, output => output.Contains(text), text);

        public List<string> WaitForReceived(Func<List<string>, bool> condition, int seconds = 15) =>
            Until(() => Controller.Received, condition, "controller lines", seconds);

        // The line the page shows for a named element, without its name.
        public static string Element(string page, string name) =>
            page.Split(Environment.NewLine).FirstOrDefault(line => line.StartsWith(name + ": "))?.Substring(name.Length + 2);

        public static bool Disabled(string page, string name) => Element(page, name).Contains("(disabled)");

        // The page on top, held weakly: once popped and no loop of its own runs, it can be collected.
        public WeakReference Shown => MainThread.Invoke(() => new WeakReference(((Xamarin.Forms.NavigationPage)Xamarin.Forms.Application.Current.MainPage).CurrentPage));

        public static void WaitForCollected(int seconds, params WeakReference[] pages) =>
            Until(() =>
            {
                GC.Collect();
                GC.WaitForPendingFinalizers();
                return pages.Count(page => page.IsAlive);
            }, alive => alive == 0, "popped pages to be collected", seconds);

        public void EditStatus(Action<JObject> change)
        {
            var document = JObject.Parse(File.ReadAllText(StatusFile));
            change((JObject)document["ConStat"]);
            File.WriteAllText(StatusFile + ".new", document.ToString(Newtonsoft.Json.Formatting.None) + "\n");
            File.Move(StatusFile + ".new", StatusFile, true);
        }

        // Stops the controller, or starts a new one on the same port.
        public void RestartController(bool running)
        {
            Controller.Dispose();
            if (running)
            {
                Controller = new ControllerListener(port, StatusFile);
                Controller.Start();
            }
        }

        static T Until<T>(Func<T> read, Func<T, bool> condition, string what, int seconds = 15)
        {
            var deadline = DateTime.UtcNow.AddSeconds(seconds);
            while (true)
            {
                T value = read();
                if (condition(value))
                    return value;
                if (DateTime.UtcNow > deadline)
                    throw new TimeoutException("waited for " + what + ", last seen:\n" +
                        (value is IEnumerable<string> lines ? string.Join("\n", lines) : value?.ToString()));
                Thread.Sleep(100);
            }
        }

        sealed class Capture : TextWriter
        {
            readonly StringBuilder text = new StringBuilder();

            public override Encoding Encoding => Encoding.UTF8;

            public int Length
            {
                get { lock (text) return text.Length; }
            }

            public override void Write(char value)
            {
                lock (text) text.Append(value);
            }

            public override void Write(string value)
            {
                lock (text) text.Append(value);
            }

            public string Since(int mark)
            {
                lock (text) return text.ToString(mark, text.Length - mark);
            }
        }
    }
}

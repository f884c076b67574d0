// Stand-in for Android's launcher, as on a tap of the app's icon: creates MainActivity, calls
// its OnCreate on the main thread, and keeps that thread running. Each line of standard input
// is a command for the text screen, until "quit" or the end of input.
using System;
using System.Threading;
using Xamarin.Forms.Platform.Android;

var activity = new GS7000.Droid.MainActivity();
MainThread.Post(() => activity.PerformCreate(null));
new Thread(() =>
{
    for (string line; (line = Console.ReadLine()) != null && line.Trim() != "quit";)
    {
        string command = line;
        MainThread.Post(() => activity.Screen.Run(command));
    }
    Environment.Exit(0);
}) { IsBackground = true }.Start();
MainThread.Loop();

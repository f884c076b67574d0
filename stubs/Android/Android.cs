// Stand-in for the parts of the Android host (Mono.Android) that the app calls: its process,
// intents, package info read from the app's AndroidManifest.xml, activities and toasts. What
// Android would show on its screen is printed instead.
using System;
using System.IO;
using System.Xml.Linq;

namespace Android.OS
{
    public class Bundle
    {
    }

    public static class Process
    {
        public static int MyPid() => Environment.ProcessId;

        public static void KillProcess(int pid)
        {
            if (pid == Environment.ProcessId)
                Environment.Exit(0);
        }
    }
}

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags
    {
        NewTask = 0x10000000
    }

    public class Intent
    {
        public string Action { get; private set; }

        public ActivityFlags Flags { get; private set; }

        public Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }
    }

    public class Context
    {
        static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

        // The app's manifest, copied beside the app's assembly by its build.
        static readonly XElement Manifest =
            XElement.Load(Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml"));

        public string PackageName => (string)Manifest.Attribute("package");

        public PM.PackageManager PackageManager =>
            new PM.PackageManager(PackageName, (string)Manifest.Attribute(AndroidNs + "versionName"));

        public void StartActivity(Intent intent) => Console.WriteLine("android: start " + intent.Action);
    }
}

namespace Android.Content.PM
{
    public class PackageInfo
    {
        public string VersionName { get; internal set; }
    }

    public class PackageManager
    {
        readonly string packageName;
        readonly string versionName;

        internal PackageManager(string packageName, string versionName)
        {
            this.packageName = packageName;
            this.versionName = versionName;
        }

        public PackageInfo GetPackageInfo(string name, int flags)
        {
            if (name != packageName)
                throw new ArgumentException("Package not installed: " + name);
            return new PackageInfo { VersionName = versionName };
        }
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionBluetoothSettings = "android.settings.BLUETOOTH_SETTINGS";
    }
}

namespace Android.App
{
    public static class Application
    {
        public static Content.Context Context { get; } = new Content.Context();
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }

        public bool MainLauncher { get; set; }
    }

    public class Activity : Content.Context
    {
        protected virtual void OnCreate(OS.Bundle savedInstanceState)
        {
        }

        // What Android does to an activity it starts: create it, then call its OnCreate.
        public void PerformCreate(OS.Bundle savedInstanceState) => OnCreate(savedInstanceState);
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        // The generated ids are already final here; there is no library to renumber them for.
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Android.Widget
{
    public enum ToastLength
    {
        Short = 0,
        Long = 1
    }

    public class Toast
    {
        readonly string text;

        Toast(string text)
        {
            this.text = text;
        }

        public static Toast MakeText(Content.Context context, string text, ToastLength duration) => new Toast(text);

        public void Show() => Console.WriteLine("toast: " + text);
    }
}

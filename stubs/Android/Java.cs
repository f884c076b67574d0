// Stand-in for the Java classes the app calls through Xamarin.Android (Java.Util, Java.Lang).
using System;

namespace Java.Util
{
    public class UUID
    {
        public Guid Value { get; private set; }

        public static UUID FromString(string name) => new UUID { Value = Guid.Parse(name) };
    }
}

namespace Java.Lang
{
    public static class JavaSystem
    {
        public static void Exit(int status) => Environment.Exit(status);
    }
}

// Stand-in for the Java classes the app calls through Xamarin.Android (Java.Util, Java.Lang).
using System;

namespace Java.Util
{
    public class UUID
    {
        readonly Guid value;

        UUID(Guid value)
        {
            this.value = value;
        }

        public static UUID FromString(string name) => new UUID(Guid.Parse(name));

        public override string ToString() => value.ToString();
    }
}

namespace Java.Lang
{
    public static class JavaSystem
    {
        public static void Exit(int status) => Environment.Exit(status);
    }
}

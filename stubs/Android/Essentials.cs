// Stand-in for the parts of Xamarin.Essentials that the app names.
using System.IO;
using System.Linq;

namespace Xamarin.Essentials
{
    public static class Battery
    {
        // 0.0 to 1.0: this machine's battery where it has one, else 1.0, as on mains power.
        public static double ChargeLevel
        {
            get
            {
                var capacity = Directory.Exists("/sys/class/power_supply")
                    ? Directory.GetDirectories("/sys/class/power_supply", "BAT*")
                        .Select(d => Path.Combine(d, "capacity")).FirstOrDefault(File.Exists)
                    : null;
                return capacity == null ? 1.0 : double.Parse(File.ReadAllText(capacity).Trim()) / 100;
            }
        }
    }
}

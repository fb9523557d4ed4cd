// Stand-in for the Android host (Mono.Android): Android.Net.Wifi.WifiManager and WifiInfo; the MAC address is the
// setting ANDROID_MAC_ADDRESS, or null when it is not set.
namespace Android.Net.Wifi
{
    public class WifiManager : Java.Lang.Object
    {
        public WifiInfo ConnectionInfo { get { return new WifiInfo(); } }
    }

    public class WifiInfo : Java.Lang.Object
    {
        public string MacAddress { get { return System.Environment.GetEnvironmentVariable("ANDROID_MAC_ADDRESS"); } }
    }
}

// Stand-in for the Android host (Mono.Android): Android.Net.ConnectivityManager, NetworkInfo and ConnectivityType; the
// machine's network stands for one Wi-Fi network, connected (the sync server is reached on it).
namespace Android.Net
{
    public class ConnectivityManager : Java.Lang.Object
    {
        public NetworkInfo[] GetAllNetworkInfo() { return new[] { new NetworkInfo() }; }
    }

    public class NetworkInfo : Java.Lang.Object
    {
        public bool IsAvailable { get { return true; } }

        public bool IsConnected { get { return true; } }

        public ConnectivityType Type { get { return ConnectivityType.Wifi; } }
    }

    public enum ConnectivityType
    {
        Mobile = 0,
        Wifi = 1
    }
}

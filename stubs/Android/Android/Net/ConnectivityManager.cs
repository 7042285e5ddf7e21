// Stands in for Android.Net.ConnectivityManager and NetworkInfo: the device is on Wi-Fi, connected.
namespace Android.Net
{
    public class ConnectivityManager : Java.Lang.Object
    {
        public NetworkInfo ActiveNetworkInfo { get; } = new NetworkInfo();
    }

    public class NetworkInfo : Java.Lang.Object
    {
        public bool IsConnected => true;

        public ConnectivityType Type => ConnectivityType.Wifi;
    }

    public enum ConnectivityType
    {
        Mobile = 0,
        Wifi = 1,
    }
}

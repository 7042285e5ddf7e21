// Stands in for Android.Net.ConnectivityManager and NetworkInfo: the device is on Wi-Fi, connected unless Online is
// switched off (the device's network, as a test sets it).
namespace Android.Net
{
    public class ConnectivityManager : Java.Lang.Object
    {
        public static bool Online { get; set; } = true;

        public NetworkInfo ActiveNetworkInfo => Online ? new NetworkInfo() : null;
    }

    public class NetworkInfo : Java.Lang.Object
    {
        /// <summary>
        /// Always true, whereas Android reports the live state.
        /// </summary>
        public bool IsConnected => true;

        public ConnectivityType Type => ConnectivityType.Wifi;

        public string TypeName => "WIFI";
    }

    public enum ConnectivityType
    {
        Mobile = 0,
        Wifi = 1,
    }
}

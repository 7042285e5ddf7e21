// Stands in for Android.Telephony.TelephonyManager and NetworkType: the device has no mobile data network.
using Android.Content;

namespace Android.Telephony
{
    public class TelephonyManager : Java.Lang.Object
    {
        public static TelephonyManager FromContext(Context context)
        {
            return new TelephonyManager();
        }

        /// <summary>
        /// Fixed at Unknown here; Android reports the current data network's type.
        /// </summary>
        public NetworkType NetworkType => NetworkType.Unknown;
    }

    public enum NetworkType
    {
        Unknown = 0,
        Gprs = 1,
        Edge = 2,
        Umts = 3,
        Cdma = 4,
        Evdo0 = 5,
        EvdoA = 6,
        OneRtt = 7,
        Hsdpa = 8,
        Hsupa = 9,
        Hspa = 10,
        Iden = 11,
        EvdoB = 12,
        Lte = 13,
        Ehrpd = 14,
        Hspap = 15,
    }
}

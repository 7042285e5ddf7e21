/*
 * Answers questions about the device's network from the active NetworkInfo that
 * ConnectivityManager reports: whether any connection is up, whether it is Wi-Fi or mobile, and
 * whether it counts as fast or very fast. The speed checks combine the connection type with the
 * TelephonyManager's radio network type and look the pair up in two fixed tables, IsConnectionFast
 * and IsConnectionSuperFast. IsHostReachable goes further and actually opens an HTTP connection to
 * a host on a worker thread, blocking its caller until that thread finishes.
 */
using System;
using Android.Content;
using Android.Net;
using Android.Telephony;
using Java.Net;
using Log = Android.Util.Log;
using Thread = System.Threading.Thread;
using ThreadStart = System.Threading.ThreadStart;
using IxvoMex.Utility;

namespace WelteRel.Utility
{
    public static class Connectivity
    {
        /// <summary>
        /// Returns null when no network is active; each caller below checks for null before reading
        /// it.
        /// </summary>
        public static NetworkInfo GetNetworkInfo(Context context)
        {
            ConnectivityManager cm = (ConnectivityManager)context.GetSystemService(Context.ConnectivityService);
            return cm.ActiveNetworkInfo;
        }

        public static bool IsConnected(Context context)
        {
            var info = Connectivity.GetNetworkInfo(context);
            return (info != null && info.IsConnected);
        }

        public static bool IsConnectedWifi(Context context)
        {
            var info = Connectivity.GetNetworkInfo(context);
            return (info != null && info.IsConnected && info.Type == ConnectivityType.Wifi);
        }

        public static bool IsConnectedMobile(Context context)
        {
            var info = Connectivity.GetNetworkInfo(context);
            return (info != null && info.IsConnected && info.Type == ConnectivityType.Mobile);
        }

        /// <summary>
        /// The radio network type is read even on Wi-Fi, but IsConnectionFast returns true for
        /// Wi-Fi before it looks at that value.
        /// </summary>
        public static bool IsConnectedFast(Context context)
        {
            var info = Connectivity.GetNetworkInfo(context);
            TelephonyManager mTelephonyManager = TelephonyManager.FromContext(context);
            return (info != null && info.IsConnected && Connectivity.IsConnectionFast(info.Type, mTelephonyManager.NetworkType));
        }

        public static bool IsConnectedSuperFast(Context context)
        {
            var info = Connectivity.GetNetworkInfo(context);
            TelephonyManager mTelephonyManager = TelephonyManager.FromContext(context);
            return (info != null && info.IsConnected && Connectivity.IsConnectionSuperFast(info.Type, mTelephonyManager.NetworkType));
        }

        /// <summary>
        /// Wi-Fi is always fast. A mobile link is fast for EV-DO, eHRPD, the HSPA family, UMTS and
        /// LTE, and slow for GPRS, EDGE, CDMA, 1xRTT and iDEN. Any other connection type, and
        /// unknown or unlisted subtypes, count as slow.
        /// </summary>
        static bool IsConnectionFast(ConnectivityType type, NetworkType subType)
        {
            if (type == ConnectivityType.Wifi)
                return true;

            else if (type == ConnectivityType.Mobile)
            {
                switch (subType)
                {
                    case NetworkType.OneRtt:
                        return false;
                    case NetworkType.Cdma:
                        return false;
                    case NetworkType.Edge:
                        return false;
                    case NetworkType.Ehrpd:
                        return true;
                    case NetworkType.Evdo0:
                        return true;
                    case NetworkType.EvdoA:
                        return true;
                    case NetworkType.EvdoB:
                        return true;
                    case NetworkType.Gprs:
                        return false;
                    case NetworkType.Hsdpa:
                        return true;
                    case NetworkType.Hspa:
                        return true;
                    case NetworkType.Hspap:
                        return true;
                    case NetworkType.Hsupa:
                        return true;
                    case NetworkType.Iden:
                        return false;
                    case NetworkType.Lte:
                        return true;
                    case NetworkType.Umts:
                        return true;
                    case NetworkType.Unknown:
                        return false;
                    default:
                        return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Stricter table than IsConnectionFast: EV-DO rev 0 and A, plain HSPA and UMTS become
        /// false here. On a UMTS link, for example, IsConnectedFast returns true while
        /// IsConnectedSuperFast returns false. EV-DO rev B, eHRPD, HSDPA, HSUPA, HSPA+ and LTE stay
        /// true.
        /// </summary>
        static bool IsConnectionSuperFast(ConnectivityType type, NetworkType subType)
        {
            if (type == ConnectivityType.Wifi)
                return true;

            else if (type == ConnectivityType.Mobile)
            {
                switch (subType)
                {
                    case NetworkType.OneRtt:
                        return false;
                    case NetworkType.Cdma:
                        return false;
                    case NetworkType.Edge:
                        return false;
                    case NetworkType.Ehrpd:
                        return true;
                    case NetworkType.Evdo0:
                        return false;
                    case NetworkType.EvdoA:
                        return false;
                    case NetworkType.EvdoB:
                        return true;
                    case NetworkType.Gprs:
                        return false;
                    case NetworkType.Hsdpa:
                        return true;
                    case NetworkType.Hspa:
                        return false;
                    case NetworkType.Hspap:
                        return true;
                    case NetworkType.Hsupa:
                        return true;
                    case NetworkType.Iden:
                        return false;
                    case NetworkType.Lte:
                        return true;
                    case NetworkType.Umts:
                        return false;
                    case NetworkType.Unknown:
                        return false;
                    default:
                        return false;
                }
            }
            else
            {
                return false;
            }
        }

        public static bool IsHostReachable(string host)
        {
            // A null or empty host returns false without touching the network.
            if (string.IsNullOrEmpty(host))
            {
                return false;
            }

            // Starts as true and only the worker thread sets it to false; the caller reads it
            // after Join, so it sees the thread's final value.
            bool isReachable = true;

            Thread thread = new Thread(new ThreadStart(() =>
            {
                try
                {
                    URL url = new URL("http://" + host);
                    var connection = (HttpURLConnection)url.OpenConnection();
                    // A content length of -1 means the response did not report its length, and
                    // that case is counted as unreachable even though the server answered.
                    if (connection.ContentLength == -1)
                    {
                        isReachable = false;
                    }
                    connection.Disconnect();
                }
                catch (UnknownHostException unknownHostException)
                {
                    Log.Debug(Constants.LoggingTag, unknownHostException.Message);
                    isReachable = false;
                }
                catch (Java.IO.IOException ioException)
                {
                    Log.Debug(Constants.LoggingTag, ioException.Message);
                    isReachable = false;
                }
            }));
            // The network I/O runs on a new thread, but Join blocks the calling thread until that
            // thread ends, so the method is synchronous for its caller.
            thread.Start();
            thread.Join();
            return isReachable;
        }
    }
}

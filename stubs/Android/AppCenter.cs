// Stand-in for the Microsoft.AppCenter SDK (AppCenter, Analytics, Crashes, Distribute): an analytics service,
// not rebuilt. It records what it is given in Log and prints it on the console.
using System;
using System.Collections.Generic;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static readonly List<string> Log = new List<string>();

        public static bool Started { get; private set; }

        /// <summary>
        /// The app secret is ignored in this stub, and nothing is sent anywhere. The real SDK uses
        /// the secret to send data to the service.
        /// </summary>
        public static void Start(string appSecret, params Type[] services)
        {
            Started = true;
            Record("AppCenter.Start " + string.Join(",", Array.ConvertAll(services, s => s.Name)));
        }

        internal static void Record(string line)
        {
            lock (Log)
            {
                Log.Add(line);
            }
            Console.Error.WriteLine("[appcenter] " + line);
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            AppCenter.Record("event " + name + Format(properties));
        }

        internal static string Format(IDictionary<string, string> properties)
        {
            if (properties == null || properties.Count == 0)
            {
                return "";
            }
            var parts = new List<string>();
            foreach (var pair in properties)
            {
                parts.Add(pair.Key + "=" + pair.Value);
            }
            return " {" + string.Join(", ", parts) + "}";
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            AppCenter.Record("error " + exception.GetType().Name + ": " + exception.Message + Analytics.Analytics.Format(properties));
        }
    }
}

namespace Microsoft.AppCenter.Distribute
{
    public static class Distribute
    {
        public static void DisableAutomaticCheckForUpdate()
        {
            AppCenter.Record("Distribute.DisableAutomaticCheckForUpdate");
        }

        public static void CheckForUpdate()
        {
            AppCenter.Record("Distribute.CheckForUpdate");
        }
    }
}

extern alias server;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using QuadaTra.Device;
using WelteRel.Utility;
using Xunit;
using Store = server::QuadaTra.Server.Store;
using QuadaTraServer = server::QuadaTra.Server.QuadaTraServer;

namespace WelteRel.Tests
{
    // The backend replacement, started once in-process on a free port of this machine, with the app's setting
    // api_base_url pointed at it; and a fresh device on a fresh data folder for each test (a new start of the app:
    // DataHolder's memory and the cached system settings are reset as a new process has them).
    public static class App
    {
        /// <summary>
        /// Started on first use only. Rewriting api_base_url in the copied strings.xml must happen
        /// before any device reads its resources; otherwise the app would call whatever address the
        /// file held before.
        /// </summary>
        private static readonly Lazy<Store> _server = new Lazy<Store>(() =>
        {
            var server = QuadaTraServer.Start().GetAwaiter().GetResult();
            var strings = Path.Combine(AppContext.BaseDirectory, "Resources", "values", "strings.xml");
            File.WriteAllText(strings, Regex.Replace(File.ReadAllText(strings), "(name=\"api_base_url\">)[^<]*", "${1}" + server.Urls.First()));
            return QuadaTraServer.StoreOf(server);
        });

        /// <summary>
        /// Masked to 20 bits, so the seed is at most 1,048,575 and changes between runs. Each new
        /// number is then "97" plus 8 digits, e.g. 1,048,576 gives "9701048576". That is ten
        /// digits, as sign-up requires.
        /// </summary>
        private static int _mobile = Environment.TickCount & 0xFFFFF;

        public static Store Server => _server.Value;

        public static string NewDataFolder()
        {
            return Path.Combine(Path.GetTempPath(), "quadatra-" + Path.GetRandomFileName());
        }

        public static Device NewDevice(string dataFolder = null, params string[] extras)
        {
            // Touching Server forces the start, and so the strings.xml rewrite, ahead of the new
            // device.
            _ = Server;
            DataHolder.GetInstance.Reset();
            // Replaces the private static CACHE with a new empty instance of its own type, so
            // system settings are fetched again as in a new process.
            var settings = typeof(IxvoMex.Service.SystemLevelSettingService).GetField("CACHE", BindingFlags.NonPublic | BindingFlags.Static);
            settings.SetValue(null, Activator.CreateInstance(settings.FieldType));
            return new Device(dataFolder ?? NewDataFolder(), extras);
        }

        // Waits for the app's work as the UI thread does: running the looper until the task is done.
        public static T Run<T>(Task<T> task)
        {
            var limit = DateTime.Now + Device.IdleLimit;
            while (!task.IsCompleted && DateTime.Now < limit)
            {
                // Pumps the main looper in 10 ms slices, so work the app posts back to the UI
                // thread can run and the task can finish.
                Looper.MainLooper.RunFor(TimeSpan.FromMilliseconds(10));
            }
            return task.GetAwaiter().GetResult();
        }

        // A table of the restaurant with no running order on the shared server.
        public static string FreeTable(int restaurantId)
        {
            // First throws if every table of the restaurant already has a running order.
            return Server.Find(restaurantId).InHouseOrderingSetting.TableNumbers.First(t => !Server.Orders.Any(o => o.RestaurantId == restaurantId && o.TableNumber == t && Store.IsRunning(o)));
        }

        // Each part is on the screen.
        public static void Shows(string screen, params string[] parts)
        {
            Assert.All(parts, part => Assert.Contains(part, screen));
        }

        // A mobile number no other test has used.
        public static string NewMobile()
        {
            return "97" + Interlocked.Increment(ref _mobile).ToString("D8");
        }
    }
}

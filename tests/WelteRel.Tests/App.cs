extern alias server;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using QuadaTra.Device;
using WelteRel.Utility;
using Store = server::QuadaTra.Server.Store;
using QuadaTraServer = server::QuadaTra.Server.QuadaTraServer;

namespace WelteRel.Tests
{
    // The backend replacement, started once in-process where the app's api_base_url points, and a fresh device on a
    // fresh data folder for each test (a new start of the app: DataHolder's memory is reset as a new process has it).
    public static class App
    {
        private static readonly Lazy<Store> _server = new Lazy<Store>(() =>
            QuadaTraServer.StoreOf(QuadaTraServer.Start("http://localhost:5080").GetAwaiter().GetResult()));

        private static int _mobile = Environment.TickCount & 0xFFFFF;

        public static Store Server => _server.Value;

        public static string NewDataFolder()
        {
            return Path.Combine(Path.GetTempPath(), "quadatra-" + Path.GetRandomFileName());
        }

        public static Device NewDevice(string dataFolder = null)
        {
            _ = Server;
            DataHolder.GetInstance.Reset();
            return new Device(dataFolder ?? NewDataFolder());
        }

        // Waits for the app's work as the UI thread does: running the looper until the task is done.
        public static T Run<T>(Task<T> task)
        {
            var limit = DateTime.Now + Device.IdleLimit;
            while (!task.IsCompleted && DateTime.Now < limit)
            {
                Looper.MainLooper.RunFor(TimeSpan.FromMilliseconds(10));
            }
            return task.GetAwaiter().GetResult();
        }

        // A mobile number no other test has used.
        public static string NewMobile()
        {
            return "97" + Interlocked.Increment(ref _mobile).ToString("D8");
        }
    }
}

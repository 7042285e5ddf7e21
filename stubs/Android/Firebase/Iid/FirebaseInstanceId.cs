// Stands in for Firebase.Iid (FirebaseInstanceId, IInstanceIdResult) and Android.Gms.Tasks/Extensions (a Play
// services Task awaited with AsAsync): the app instance's push token, made on first use and kept in the data folder.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Firebase.Iid
{
    public class FirebaseInstanceId : Java.Lang.Object
    {
        public static FirebaseInstanceId Instance { get; } = new FirebaseInstanceId();

        public Android.Gms.Tasks.Task GetInstanceId()
        {
            var path = Path.Combine(Android.App.AppHost.DataDir, "firebase_token");
            if (!File.Exists(path))
            {
                File.WriteAllText(path, Guid.NewGuid().ToString("N"));
            }
            return new Android.Gms.Tasks.Task(new InstanceIdResult { Token = File.ReadAllText(path) });
        }

        private sealed class InstanceIdResult : Java.Lang.Object, IInstanceIdResult
        {
            public string Token { get; set; }
        }
    }

    public interface IInstanceIdResult
    {
        string Token { get; }
    }
}

namespace Android.Gms.Tasks
{
    public class Task : Java.Lang.Object
    {
        internal Task(object result)
        {
            Result = result;
        }

        internal object Result { get; }
    }
}

namespace Android.Gms.Extensions
{
    public static class TasksExtensions
    {
        public static Task<T> AsAsync<T>(this Android.Gms.Tasks.Task task)
        {
            return System.Threading.Tasks.Task.FromResult((T)task.Result);
        }
    }
}

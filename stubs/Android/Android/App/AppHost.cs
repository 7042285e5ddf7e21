// Stands in for the platform's activity manager (not an Android API): the back stack of activities, the launching
// of Intents, and the lines the device prints (toasts, intents for other apps, crashes). The device calls Start.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.OS;

namespace Android.App
{
    public static class AppHost
    {
        private static readonly List<Activity> _stack = new List<Activity>();
        private static readonly List<string> _output = new List<string>();
        private static readonly HashSet<string> _granted = new HashSet<string>();
        private static Action _pendingPermissionRequest;

        public static string DataDir { get; private set; }

        public static Activity TopActivity => _stack.LastOrDefault();

        // Intents for other apps (ActionView of a URL, ActionDial, a share), in the order the app sent them.
        public static List<Intent> ExternalIntents { get; } = new List<Intent>();

        // Makes the calling thread the UI thread, forgets any earlier run, and launches the app's main activity with the
        // launcher Intent (the extras of a tapped notification, if any).
        public static void Start(string dataDir, Assembly app, Intent launcher)
        {
            DataDir = System.IO.Path.GetFullPath(dataDir);
            _stack.Clear();
            _output.Clear();
            ExternalIntents.Clear();
            _granted.Clear();
            _pendingPermissionRequest = null;
            Android.Locations.LocationManager.Reset();
            Looper.Prepare();
            Looper.UncaughtException = ex => Print("crash: " + ex);
            Content.Res.ResourceTable.Load(app);
            StartActivity(launcher);
        }

        public static void Print(string line)
        {
            _output.Add(line);
        }

        // The lines printed since the last call.
        public static List<string> TakeOutput()
        {
            var lines = _output.ToList();
            _output.Clear();
            return lines;
        }

        // The back key: the top dialog is cancelled if it may be, else the top activity hears OnBackPressed.
        public static void Back()
        {
            var top = TopActivity;
            var dialog = top?.TopDialog;
            if (dialog != null)
            {
                dialog.Cancel();
            }
            else
            {
                top?.OnBackPressed();
            }
        }

        public static bool IsGranted(string permission)
        {
            return _granted.Contains(permission);
        }

        // The device's user allows these permissions; a request waiting for them is answered.
        public static void Grant(params string[] permissions)
        {
            _granted.UnionWith(permissions);
            var pending = _pendingPermissionRequest;
            _pendingPermissionRequest = null;
            pending?.Invoke();
        }

        internal static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            _pendingPermissionRequest = () => Looper.MainLooper.Post(() => activity.OnRequestPermissionsResult(requestCode, permissions,
                permissions.Select(p => IsGranted(p) ? Content.PM.Permission.Granted : Content.PM.Permission.Denied).ToArray()));
            if (permissions.All(IsGranted))
            {
                Grant();
            }
            else
            {
                Print("permission asked: " + string.Join(", ", permissions));
            }
        }

        internal static void StartActivity(Intent intent)
        {
            if (intent.Component == null)
            {
                ExternalIntents.Add(intent);
                Print("intent: " + intent);
                return;
            }
            Looper.MainLooper.Post(() => Launch(intent));
        }

        internal static void Finish(Activity activity)
        {
            Looper.MainLooper.Post(() => Remove(activity));
        }

        // Recreate: a new instance with the same Intent takes the activity's place; none other is shown meanwhile.
        internal static void Recreate(Activity activity)
        {
            Looper.MainLooper.Post(() =>
            {
                var index = _stack.IndexOf(activity);
                if (index >= 0)
                {
                    Remove(activity, false);
                    Create(activity.Intent, index);
                }
            });
        }

        // ClearTop finishes the activities from the old instance of the target up, without showing any of them.
        private static void Launch(Intent intent)
        {
            var below = TopActivity;
            if (intent.Flags.HasFlag(ActivityFlags.ClearTop))
            {
                var existing = _stack.FindIndex(a => a.GetType() == intent.Component);
                for (var i = _stack.Count - 1; existing >= 0 && i >= existing; i--)
                {
                    Remove(_stack[i], false);
                }
            }
            Create(intent, _stack.Count);
            if (below != null && _stack.Contains(below))
            {
                below.PerformStop();
                if (below.NoHistory)
                {
                    Remove(below);
                }
            }
        }

        private static void Create(Intent intent, int index)
        {
            var activity = (Activity)Activator.CreateInstance(intent.Component);
            activity.Intent = intent;
            _stack.Insert(index, activity);
            activity.PerformCreate();
        }

        private static void Remove(Activity activity, bool resumeBelow = true)
        {
            var index = _stack.IndexOf(activity);
            if (index < 0)
            {
                return;
            }
            var wasTop = activity == TopActivity;
            _stack.RemoveAt(index);
            if (wasTop && resumeBelow)
            {
                TopActivity?.PerformRestart();
            }
            activity.PerformDestroy();
        }
    }
}

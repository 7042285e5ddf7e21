// The stand-in device: launches the app's [Activity(MainLauncher = true)] on the stand-in of Android, acts on the top
// window as the commands of the README say, runs the UI thread until the app is idle, and prints the screen.
using System;
using System.Linq;
using System.Reflection;
using System.Text;
using Android.App;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.ViewPager.Widget;

namespace QuadaTra.Device
{
    public class Device
    {
        public static readonly TimeSpan IdleLimit = TimeSpan.FromSeconds(30);

        public Device(string dataDir)
        {
            var app = typeof(WelteRel.Resource).Assembly;
            var main = app.GetTypes().Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            AppHost.Start(dataDir, app, main);
            Looper.MainLooper.RunUntilIdle(IdleLimit);
        }

        // Runs one command and returns what it printed and the screen after it.
        public string Execute(string command)
        {
            var words = command.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            string note = null;
            try
            {
                note = Act(words);
            }
            catch (Exception ex)
            {
                note = "crash: " + ex;
            }
            if (!Looper.MainLooper.RunUntilIdle(IdleLimit))
            {
                note = (note == null ? "" : note + "\n") + "(the app is still busy)";
            }
            return (note == null ? "" : note + "\n") + Screen();
        }

        // The top window, then what the app printed since the last call.
        public string Screen()
        {
            var text = new StringBuilder();
            var activity = AppHost.TopActivity;
            text.AppendLine("[" + (activity?.Title ?? "no activity") + "]");
            var dialog = activity?.TopDialog;
            if (dialog != null)
            {
                text.AppendLine("dialog \"" + dialog.Title + "\"");
                Print(dialog.ContentView, text, "  ");
            }
            else if (activity != null)
            {
                Print(activity.ContentView, text, "");
                if ((activity as AppCompatActivity)?.SupportActionBar?.HomeAsUp == true)
                {
                    text.AppendLine("menu home \"Up\"");
                }
                foreach (var item in activity.OptionsMenuItems)
                {
                    text.AppendLine("menu " + ResourceTable.Name(item.ItemId) + " \"" + item.Title + "\"");
                }
            }
            foreach (var line in AppHost.TakeOutput())
            {
                text.AppendLine(line);
            }
            return text.ToString().TrimEnd();
        }

        private static string Act(string[] w)
        {
            var activity = AppHost.TopActivity;
            switch (w.Length == 0 ? "" : w[0])
            {
                case "screen":
                    return null;
                case "back":
                    AppHost.Back();
                    return null;
                case "menu" when w.Length == 2:
                    return activity.SelectMenuItem(ResourceTable.Id("Id", w[1])) ? null : "menu " + w[1] + " did nothing";
                case "tap" when w.Length == 2:
                    return Find(w[1]).PerformClick() ? null : "tap " + w[1] + " did nothing";
                case "type" when w.Length == 3:
                    ((TextView)Find(w[1])).Text = w[2];
                    return null;
                case "check" when w.Length == 2:
                    ((CompoundButton)Find(w[1])).PerformClick();
                    return null;
                case "rate" when w.Length == 3:
                    ((RatingBar)Find(w[1])).Rate(float.Parse(w[2]));
                    return null;
                case "page" when w.Length == 3:
                    return ((ViewPager)Find(w[1])).Swipe(int.Parse(w[2])) ? null : "page " + w[2] + " refused";
                case "select":
                case "location":
                case "web":
                    return w[0] + ": not supported yet";
                default:
                    return "unknown command: " + string.Join(" ", w);
            }
        }

        // The visible view of the top window with that id name (or number).
        private static View Find(string id)
        {
            var activity = AppHost.TopActivity;
            var root = activity?.TopDialog?.ContentView ?? activity?.ContentView;
            return Visible(root).FirstOrDefault(v => v.Id != 0 && (ResourceTable.Name(v.Id) == id || v.Id.ToString() == id))
                ?? throw new ArgumentException("no view " + id + " on the screen");
        }

        private static System.Collections.Generic.IEnumerable<View> Visible(View view)
        {
            if (view == null || view.Visibility != ViewStates.Visible)
            {
                yield break;
            }
            yield return view;
            var children = view is ViewPager pager ? new[] { pager.CurrentPage } : view is ViewGroup group ? Enumerable.Range(0, group.ChildCount).Select(group.GetChildAt) : Enumerable.Empty<View>();
            foreach (var child in children.SelectMany(Visible))
            {
                yield return child;
            }
        }

        private static void Print(View view, StringBuilder text, string indent)
        {
            foreach (var v in Visible(view).Where(v => v.Id != 0))
            {
                text.Append(indent + (ResourceTable.Name(v.Id) ?? v.Id.ToString()) + " " + v.GetType().Name);
                if (v is TextView t)
                {
                    text.Append(" \"" + t.Text + "\"");
                    text.Append(t.Text.Length == 0 && t.Hint != null ? " hint=\"" + t.Hint + "\"" : "");
                    text.Append(t.Error != null ? " error=\"" + t.Error + "\"" : "");
                }
                text.Append(v is CompoundButton c ? (c.Checked ? " checked" : " unchecked") : "");
                text.Append(v is RatingBar r ? " rating=" + r.Rating : "");
                text.Append(v is ImageView i && i.Image != null ? " " + i.Image : "");
                text.Append(v is ViewPager p && p.Adapter != null ? " page " + p.CurrentItem + " of " + p.Adapter.Count : "");
                text.AppendLine(v.Enabled ? "" : " disabled");
            }
        }
    }
}

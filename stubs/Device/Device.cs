// The stand-in device: launches the app's [Activity(MainLauncher = true)] on the stand-in of Android, acts on the top
// window as the commands of the README say, runs the UI thread until the app is idle, and prints the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using Android.App;
using Android.Content.Res;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.DrawerLayout.Widget;
using AndroidX.RecyclerView.Widget;
using AndroidX.ViewPager.Widget;
using Google.Android.Material.Navigation;
using Google.Android.Material.Tabs;
using Google.Android.Material.TextField;

namespace QuadaTra.Device
{
    public class Device
    {
        public static readonly TimeSpan IdleLimit = TimeSpan.FromSeconds(30);

        // extras: NAME=VALUE, put on the launcher Intent as a tapped notification does (true/false a boolean, else a string).
        public Device(string dataDir, params string[] extras)
        {
            var app = typeof(WelteRel.Resource).Assembly;
            var main = app.GetTypes().Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            var launcher = new Android.Content.Intent(null, main);
            foreach (var extra in extras.Select(e => e.Split('=', 2)))
            {
                var value = extra.ElementAtOrDefault(1) ?? "";
                if (bool.TryParse(value, out var flag))
                {
                    launcher.PutExtra(extra[0], flag);
                }
                else
                {
                    launcher.PutExtra(extra[0], value);
                }
            }
            AppHost.Start(dataDir, app, launcher);
            Looper.MainLooper.RunUntilIdle(IdleLimit);
        }

        // Runs one command and returns what it printed and the screen after it.
        public string Execute(string command)
        {
            string note;
            Looper.MainLooper.RunUntilIdle(TimeSpan.Zero);
            try
            {
                note = Act(command.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries));
            }
            catch (Exception ex)
            {
                note = ex is ArgumentException ? ex.Message : "crash: " + ex;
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
            if (activity?.TopDialog is Dialog dialog)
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
                PrintMenu(activity.OptionsMenu, text);
            }
            AppHost.TakeOutput().ForEach(line => text.AppendLine(line));
            return text.ToString().TrimEnd();
        }

        private static string Act(string[] w)
        {
            var activity = AppHost.TopActivity ?? throw new ArgumentException("the app is not running");
            var arg = w.Length > 2 ? w[2] : null;
            switch ((w.Length == 0 ? "" : w[0]) + "/" + w.Length)
            {
                case "screen/1":
                    return null;
                case "back/1":
                    AppHost.Back();
                    return null;
                case "menu/2":
                    var id = ResourceTable.Id("Id", w[1]);
                    var done = activity.OptionsMenu?.FindItem(id) != null || id == Android.Resource.Id.Home
                        ? activity.SelectMenuItem(id)
                        : Visible(Root()).OfType<NavigationView>().Any(n => n.SelectItem(id));
                    return done ? null : "no menu item " + w[1];
                case "tap/2":
                    return Find(w[1]).PerformClick() ? null : "tap " + w[1] + " did nothing";
                case "tap/3":
                    return TapItem(Find(w[1]), w[2].Split(' '));
                case "type/2":
                case "type/3":
                    var field = Find(w[1]);
                    field.RequestFocus();
                    if (field is DatePicker date)
                    {
                        date.Date = DateTime.ParseExact(arg, "yyyy-MM-dd", CultureInfo.InvariantCulture);
                    }
                    else if (field is TimePicker time)
                    {
                        time.Time = TimeSpan.ParseExact(arg, @"hh\:mm", CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        ((TextView)field).Text = arg ?? "";
                    }
                    return null;
                case "wait/2":
                    Looper.MainLooper.RunFor(TimeSpan.FromSeconds(double.Parse(w[1], CultureInfo.InvariantCulture)));
                    return null;
                case "enter/2":
                    ((TextView)Find(w[1])).OnEditorAction(Android.Views.InputMethods.ImeAction.Search);
                    return null;
                case "check/2":
                    ((CompoundButton)Find(w[1])).PerformClick();
                    return null;
                case "rate/3":
                    ((RatingBar)Find(w[1])).Rate(float.Parse(arg, CultureInfo.InvariantCulture));
                    return null;
                case "select/3":
                    ((Spinner)Find(w[1])).SetSelection(int.Parse(arg));
                    return null;
                case "page/3":
                    var pager = Find(w[1]);
                    return (pager is TabLayout tabs ? tabs.SelectTab(int.Parse(arg)) : ((ViewPager)pager).Swipe(int.Parse(arg))) ? null : "page " + arg + " refused";
                case "location/3":
                    AppHost.Grant(Android.Manifest.Permission.AccessFineLocation, Android.Manifest.Permission.AccessCoarseLocation);
                    Android.Locations.LocationManager.SetFix(double.Parse(w[1], CultureInfo.InvariantCulture), double.Parse(arg, CultureInfo.InvariantCulture));
                    return null;
                case "web/2":
                    (Visible(Root()).OfType<WebView>().FirstOrDefault() ?? throw new ArgumentException("no web page on the screen")).Navigate(w[1]);
                    return null;
                default:
                    return "unknown command: " + string.Join(" ", w);
            }
        }

        // N [ID [N ID ...]]: item N, the view ID inside it, item N of that list, ...
        private static string TapItem(View list, string[] path)
        {
            var n = int.Parse(path[0]);
            var id = path.ElementAtOrDefault(1);
            if (list is AutoCompleteTextView field && id == null)
            {
                field.PerformCompletion(n);
                return null;
            }
            var group = (ViewGroup)list;
            if (n < 0 || n >= group.ChildCount)
            {
                return "no item " + n;
            }
            if (path.Length > 2)
            {
                return TapItem(Find(id, group.GetChildAt(n)), path[2..]);
            }
            if (id != null)
            {
                return Find(id, group.GetChildAt(n)).PerformClick() ? null : "tap did nothing";
            }
            return (list is AdapterView adapterView ? adapterView.PerformItemClick(n) : group.GetChildAt(n).PerformClick()) ? null : "tap did nothing";
        }

        private static View Root()
        {
            var activity = AppHost.TopActivity;
            return activity?.TopDialog?.ContentView ?? activity?.ContentView;
        }

        // The visible view with that id name (or number) in the top window, or under root.
        private static View Find(string id, View root = null)
        {
            return (root == null ? Visible(Root()).Concat(ActionViews()) : Visible(root)).FirstOrDefault(v => v.Id != -1 && (ResourceTable.Name(v.Id) == id || v.Id.ToString() == id))
                ?? throw new ArgumentException("no view " + id + " on the screen");
        }

        // The toolbar's action views (a cart icon with its count), under no dialog.
        private static IEnumerable<View> ActionViews()
        {
            var activity = AppHost.TopActivity;
            var items = activity?.TopDialog == null ? (activity?.OptionsMenu as Menu)?.VisibleItems : null;
            return (items ?? Enumerable.Empty<IMenuItem>()).SelectMany(i => Visible(i.ActionView));
        }

        private static IEnumerable<View> Visible(View view)
        {
            if (view == null || view.Visibility != ViewStates.Visible)
            {
                return Enumerable.Empty<View>();
            }
            return new[] { view }.Concat(Children(view).SelectMany(Visible));
        }

        // The children the screen shows: a pager's current page; a closed drawer's content but not its menu.
        private static IEnumerable<View> Children(View view)
        {
            if (view is ViewPager pager)
            {
                // Only the current page counts, though Android's ViewPager also keeps the pages
                // beside it as children.
                return new[] { pager.CurrentPage };
            }
            var group = view as ViewGroup;
            var children = Enumerable.Range(0, group?.ChildCount ?? 0).Select(i => group.GetChildAt(i));
            return view is DrawerLayout drawer && !drawer.IsOpen ? children.Where(c => !(c is NavigationView)) : children;
        }

        private static void Print(View view, StringBuilder text, string indent)
        {
            if (view == null || view.Visibility != ViewStates.Visible)
            {
                return;
            }
            if (view.Id != -1)
            {
                text.AppendLine(indent + (ResourceTable.Name(view.Id) ?? view.Id.ToString()) + " " + view.GetType().Name + Describe(view));
            }
            if (view is AutoCompleteTextView field)
            {
                Items(field.DropDownItems, text, indent);
            }
            else if (view is RecyclerView || view is AdapterView)
            {
                Items(Children(view).ToList(), text, indent);
            }
            else
            {
                foreach (var child in Children(view))
                {
                    Print(child, text, indent);
                }
            }
            if (view is NavigationView navigation)
            {
                PrintMenu(navigation.Menu, text);
            }
        }

        private static void Items(List<View> items, StringBuilder text, string indent)
        {
            for (var i = 0; i < items.Count; i++)
            {
                text.AppendLine(indent + "  [" + i + "]" + (items[i] is TextView t && items[i].Id == -1 ? " \"" + t.Text + "\"" : ""));
                Print(items[i], text, indent + "    ");
            }
        }

        private static string Describe(View v)
        {
            var d = new StringBuilder();
            if (v is TextView t)
            {
                d.Append(" \"" + t.Text + "\"");
                d.Append(t.Text.Length == 0 && t.Hint != null ? " hint=\"" + t.Hint + "\"" : "");
                d.Append(t.RightDrawable != null ? " " + t.RightDrawable : "");
                d.Append(t.InputType.HasFlag(InputTypes.TextVariationPassword) && !t.InputType.HasFlag(InputTypes.TextVariationVisiblePassword) ? " masked" : "");
            }
            var error = (v as TextView)?.Error ?? (v as TextInputLayout)?.Error;
            d.Append(error != null ? " error=\"" + error + "\"" : "");
            d.Append(v is CompoundButton c ? (c.Checked ? " checked" : " unchecked") : "");
            d.Append(v is RatingBar r ? " rating=" + r.Rating.ToString(CultureInfo.InvariantCulture) : "");
            d.Append(v is ImageView i && i.Image != null ? " " + i.Image : "");
            d.Append(v is Spinner s ? " \"" + s.SelectedItem + "\"" : "");
            d.Append(v is ViewPager p && p.Adapter != null ? " page " + p.CurrentItem + " of " + p.Adapter.Count : "");
            d.Append(v is TabLayout tabs ? " tabs \"" + string.Join("\", \"", tabs.Titles) + "\"" : "");
            d.Append(v is WebView web ? " " + web.Url : "");
            d.Append(v is DatePicker date ? " " + date.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) : "");
            d.Append(v is TimePicker time ? " " + time.Time.ToString(@"hh\:mm", CultureInfo.InvariantCulture) : "");
            d.Append(v.Enabled ? "" : " disabled");
            return d.ToString();
        }

        private static void PrintMenu(IMenu menu, StringBuilder text)
        {
            foreach (var item in (menu as Menu)?.VisibleItems ?? Enumerable.Empty<IMenuItem>())
            {
                text.AppendLine("menu " + ResourceTable.Name(item.ItemId) + " \"" + item.Title + "\"");
                Print(item.ActionView, text, "  ");
            }
        }
    }
}

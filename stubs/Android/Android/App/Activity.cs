// Stands in for Android.App.Activity: one screen. AppHost creates it and runs its lifecycle; its content view comes
// from a layout; dialogs it shows stack on top of it until dismissed; its options menu comes from Resources/menu.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.App
{
    public class Activity : ContextWrapper
    {
        private string _title;
        private bool _stopped;

        internal readonly List<Dialog> Dialogs = new List<Dialog>();

        public Intent Intent { get; set; }

        public string Title
        {
            get => _title ?? Content.Res.ResourceTable.Text(Attribute?.Label) ?? GetType().Name;
            set => _title = value;
        }

        public bool IsFinishing { get; private set; }

        // The root of the screen: what SetContentView gave.
        public View ContentView { get; private set; }

        // The options menu as OnCreateOptionsMenu built it.
        public IMenu OptionsMenu { get; private set; }

        // The dialog on top of this activity, or null.
        public Dialog TopDialog => Dialogs.LastOrDefault();

        public LayoutInflater LayoutInflater => new LayoutInflater(this);

        public virtual MenuInflater MenuInflater => new MenuInflater(this);

        public Window Window { get; } = new Window();

        public FragmentManager FragmentManager { get; } = new FragmentManager();

        internal bool NoHistory => Attribute?.NoHistory == true;

        private ActivityAttribute Attribute => GetType().GetCustomAttribute<ActivityAttribute>();

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnRestart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnStop()
        {
        }

        public virtual void OnBackPressed()
        {
            Finish();
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [Android.Runtime.GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
        }

        public virtual bool OnCreateOptionsMenu(IMenu menu)
        {
            return true;
        }

        public virtual bool OnOptionsItemSelected(IMenuItem item)
        {
            return false;
        }

        public virtual void SetContentView(int layoutResID)
        {
            ContentView = LayoutInflater.Inflate(layoutResID, null);
        }

        public T FindViewById<T>(int id) where T : View
        {
            // Also searches the views of shown dialogs and takes the match from the most recently
            // shown one; Android's Activity.findViewById searches only the activity's own window.
            return ContentView?.FindViewById<T>(id) ?? Dialogs.Select(d => d.FindViewById<T>(id)).LastOrDefault(v => v != null);
        }

        public View FindViewById(int id)
        {
            return FindViewById<View>(id);
        }

        public void RunOnUiThread(Action action)
        {
            if (Looper.MainLooper.IsCurrentThread)
            {
                action();
            }
            else
            {
                Looper.MainLooper.Post(action);
            }
        }

        public virtual void Finish()
        {
            IsFinishing = true;
            AppHost.Finish(this);
        }

        public void FinishAfterTransition()
        {
            Finish();
        }

        public void InvalidateOptionsMenu()
        {
            OptionsMenu = new Menu();
            OnCreateOptionsMenu(OptionsMenu);
        }

        // The device's "menu ID": the visible options-menu item of that id (or the Up button) is selected; false if
        // there is none.
        public bool SelectMenuItem(int id)
        {
            var item = id == Android.Resource.Id.Home ? new Menu.Item { ItemId = id, IsVisible = true } : OptionsMenu?.FindItem(id);
            if (item == null || !item.IsVisible)
            {
                return false;
            }
            OnOptionsItemSelected(item);
            return true;
        }

        public void Recreate()
        {
            AppHost.Recreate(this);
        }

        public bool MoveTaskToBack(bool nonRoot)
        {
            // Moves nothing and returns true, unlike Android, which moves the task behind others
            // and returns false when it cannot.
            return true;
        }

        internal void PerformCreate()
        {
            // Always passes null, even after Recreate, unlike Android, which hands a recreated
            // activity its saved state bundle.
            OnCreate(null);
            OnStart();
            OnResume();
            InvalidateOptionsMenu();
        }

        internal void PerformStop()
        {
            _stopped = true;
            OnStop();
        }

        internal void PerformRestart()
        {
            if (_stopped)
            {
                _stopped = false;
                OnRestart();
                OnStart();
            }
            OnResume();
        }

        internal void PerformDestroy()
        {
            if (!_stopped)
            {
                PerformStop();
            }
        }
    }
}

// Stands in for Android.App.Dialog and IDialogInterface: a window over its activity. Show puts it on top of the
// activity's windows, where the device sees and taps it, until Dismiss (or Cancel, by the back key, if cancelable).
using System;
using Android.Content;
using Android.Views;

namespace Android.App
{
    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        private bool _cancelable = true;

        public Dialog(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public string Title { get; private set; }

        public View ContentView { get; private set; }

        public Window Window { get; } = new Window();

        public bool IsShowing { get; private set; }

        internal event EventHandler Dismissed;

        private Activity Owner => Context as Activity ?? AppHost.TopActivity;

        public void SetTitle(string title)
        {
            Title = title;
        }

        public void SetContentView(View view)
        {
            ContentView = view;
        }

        public T FindViewById<T>(int id) where T : View
        {
            return ContentView?.FindViewById<T>(id);
        }

        public void SetCancelable(bool flag)
        {
            _cancelable = flag;
        }

        /// <summary>
        /// Ignored here, unlike Android, which uses it to cancel the dialog on a tap outside its
        /// window.
        /// </summary>
        public void SetCanceledOnTouchOutside(bool cancel)
        {
        }

        public void Show()
        {
            if (!IsShowing)
            {
                IsShowing = true;
                Owner.Dialogs.Add(this);
            }
        }

        public void Dismiss()
        {
            if (IsShowing)
            {
                IsShowing = false;
                Owner.Dialogs.Remove(this);
                Dismissed?.Invoke(this, EventArgs.Empty);
            }
        }

        public void Cancel()
        {
            // Skips dismissal when not cancelable, unlike Android, whose Cancel always dismisses.
            if (_cancelable)
            {
                Dismiss();
            }
        }
    }

    public enum DialogFragmentStyle
    {
        NoTitle = 1,
    }

    public interface IDialogInterface
    {
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which)
        {
            Which = which;
        }

        public int Which { get; }
    }
}

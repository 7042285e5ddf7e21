// Stands in for Android.App.AlertDialog: a dialog of a title, a message or a view of the app's, and up to three
// buttons (ids android:id/button1 positive, button2 negative, button3 neutral) that run their handler and dismiss it.
// AlertBuilder is the builder both AlertDialogs (this and AndroidX.AppCompat.App.AlertDialog) share.
using System;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public class AlertDialog : Dialog
    {
        public AlertDialog(Context context) : base(context)
        {
        }

        public class Builder : AlertBuilder<Builder, AlertDialog>
        {
            public Builder(Context context) : base(context, new AlertDialog(context))
            {
            }

            internal Builder(Context context, AlertDialog dialog) : base(context, dialog)
            {
            }
        }
    }

    public abstract class AlertBuilder<TBuilder, TDialog> : Java.Lang.Object where TBuilder : AlertBuilder<TBuilder, TDialog> where TDialog : Dialog
    {
        private readonly TDialog _dialog;
        private readonly LinearLayout _content;

        protected AlertBuilder(Context context, TDialog dialog)
        {
            _dialog = dialog;
            _content = new LinearLayout(context);
            dialog.SetContentView(_content);
        }

        public TBuilder SetTitle(string title)
        {
            _dialog.SetTitle(title);
            return (TBuilder)this;
        }

        public TBuilder SetMessage(string message)
        {
            // Each call adds another message view, unlike Android, where a later SetMessage
            // replaces the earlier text.
            return Add(new TextView(_content.Context) { Id = Android.Resource.Id.Message, Text = message });
        }

        public TBuilder SetTitle(int titleId)
        {
            return SetTitle(_content.Context.GetString(titleId));
        }

        public TBuilder SetMessage(int messageId)
        {
            return SetMessage(_content.Context.GetString(messageId));
        }

        public TBuilder SetView(View view)
        {
            return Add(view);
        }

        public TBuilder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
        {
            return AddButton(Android.Resource.Id.Button1, -1, text, handler);
        }

        public TBuilder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
        {
            return AddButton(Android.Resource.Id.Button2, -2, text, handler);
        }

        public TBuilder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler)
        {
            return AddButton(Android.Resource.Id.Button3, -3, text, handler);
        }

        public TBuilder SetCancelable(bool cancelable)
        {
            _dialog.SetCancelable(cancelable);
            return (TBuilder)this;
        }

        public TDialog Create()
        {
            // Returns the same dialog on every call, unlike Android, whose Create builds a new
            // dialog each time.
            return _dialog;
        }

        public TDialog Show()
        {
            _dialog.Show();
            return _dialog;
        }

        private TBuilder AddButton(int id, int which, string text, EventHandler<DialogClickEventArgs> handler)
        {
            var button = new Button(_content.Context) { Id = id, Text = text };
            button.Click += (s, e) =>
            {
                handler?.Invoke(_dialog, new DialogClickEventArgs(which));
                _dialog.Dismiss();
            };
            return Add(button);
        }

        private TBuilder Add(View view)
        {
            _content.AddView(view);
            return (TBuilder)this;
        }
    }
}

// Stands in for Android.Widget.TextView: keeps its text (plain or formatted), hint, error, input type and end icon, and raises
// TextChanged whenever the text changes (the app's or the device's typing), and EditorAction on the keyboard's action key;
// a tap on an EditText focuses it.
using System;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public class TextView : View
    {
        private Java.Lang.ICharSequence _text;

        public TextView(Context context) : base(context)
        {
        }

        public TextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public string Text
        {
            get => _text?.ToString() ?? "";
            set => TextFormatted = new Java.Lang.String(value ?? "");
        }

        public Java.Lang.ICharSequence TextFormatted
        {
            get => _text;
            set
            {
                _text = value;
                TextChanged?.Invoke(this, new TextChangedEventArgs(Text));
                OnTextSet();
            }
        }

        public string Hint { get; set; }

        public string Error { get; set; }

        public InputTypes InputType { get; set; }

        public GravityFlags Gravity { get; set; }

        public PaintFlags PaintFlags { get; set; }

        public Android.Text.Method.IMovementMethod MovementMethod { get; set; }

        public Color TextColor { get; private set; }

        public event EventHandler<TextChangedEventArgs> TextChanged;

        public event EventHandler<EditorActionEventArgs> EditorAction;

        // A tap on a link, when links are enabled, runs the link's span.
        public override bool PerformClick()
        {
            var linked = false;
            if (MovementMethod is Android.Text.Method.LinkMovementMethod && _text is SpannableString spannable && Enabled)
            {
                foreach (var span in spannable.Spans.OfType<Android.Text.Style.ClickableSpan>())
                {
                    span.OnClick(this);
                    linked = true;
                }
            }
            return base.PerformClick() || linked;
        }

        public void OnEditorAction(Android.Views.InputMethods.ImeAction actionCode)
        {
            EditorAction?.Invoke(this, new EditorActionEventArgs());
        }

        public int Length()
        {
            return Text.Length;
        }

        internal virtual void OnTextSet()
        {
        }

        public void SetTextColor(Color color)
        {
            TextColor = color;
        }

        public void SetTextColor(Android.Content.Res.ColorStateList colors)
        {
            TextColor = colors.DefaultColor;
        }

        public void SetTextSize(ComplexUnitType unit, float size)
        {
        }

        public void SetTypeface(Typeface tf, TypefaceStyle style)
        {
        }

        // The drawable at the end of the text (an icon inside a field), as "@drawable/name".
        public string RightDrawable { get; private set; }

        public void SetCompoundDrawablesWithIntrinsicBounds(int left, int top, int right, int bottom)
        {
            RightDrawable = right == 0 ? null : "@drawable/" + Android.Content.Res.ResourceTable.Name(right);
        }

        public class EditorActionEventArgs : EventArgs
        {
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
        }

        public EditText(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public void SetSelection(int index)
        {
        }

        // A tap on an enabled field focuses it, then raises Click if the app listens.
        public override bool PerformClick()
        {
            if (Enabled)
            {
                RequestFocus();
                base.PerformClick();
            }
            return Enabled;
        }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
        }
    }
}

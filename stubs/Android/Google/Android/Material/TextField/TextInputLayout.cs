// Stands in for Google.Android.Material.TextField.TextInputLayout: a field's frame that keeps the error shown under it.
using Android.Content;
using Android.Util;
using Android.Widget;

namespace Google.Android.Material.TextField
{
    public class TextInputLayout : LinearLayout
    {
        public TextInputLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        private string _error;

        public string Error
        {
            get => ErrorEnabled ? _error : null;
            set
            {
                _error = value;
                ErrorEnabled |= !string.IsNullOrEmpty(value);
            }
        }

        private bool _errorEnabled;

        // Turning errors off removes the error shown, as on Android.
        public bool ErrorEnabled
        {
            get => _errorEnabled;
            set
            {
                _errorEnabled = value;
                _error = value ? _error : null;
            }
        }
    }
}

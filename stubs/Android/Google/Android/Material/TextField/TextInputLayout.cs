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
        private bool _errorEnabled;

        // Setting an error turns errors on; turning them off removes the error shown, as on Android.
        public string Error
        {
            get => _error;
            set
            {
                _error = value;
                _errorEnabled |= !string.IsNullOrEmpty(value);
            }
        }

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

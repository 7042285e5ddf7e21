// Stands in for Google.Android.Material.TextField.TextInputLayout: a field's frame that keeps the error shown under it
// (setting one enables errors; disabling them clears it).
using Android.Content;
using Android.Util;
using Android.Widget;

namespace Google.Android.Material.TextField
{
    public class TextInputLayout : LinearLayout
    {
        private string _error;
        private bool _errorEnabled;

        public TextInputLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public string Error
        {
            get => _error;
            set
            {
                _error = value;
                _errorEnabled |= value != null;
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

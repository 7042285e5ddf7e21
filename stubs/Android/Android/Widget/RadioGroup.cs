// Stands in for Android.Widget.RadioGroup: at most one of its radio buttons is checked.
using Android.Content;

namespace Android.Widget
{
    public class RadioGroup : LinearLayout
    {
        public RadioGroup(Context context) : base(context)
        {
        }

        internal void OnChildChecked(CompoundButton button)
        {
            if (!button.Checked)
            {
                return;
            }
            for (var i = 0; i < ChildCount; i++)
            {
                if (GetChildAt(i) is RadioButton other && other != button)
                {
                    other.Checked = false;
                }
            }
        }
    }
}

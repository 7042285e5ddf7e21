// Stands in for Android.Widget.CompoundButton and its kinds (CheckBox, RadioButton): a tap toggles Checked (a radio
// button only turns on) before Click is raised.
using Android.Content;

namespace Android.Widget
{
    public class CompoundButton : Button
    {
        private bool _checked;

        public CompoundButton(Context context) : base(context)
        {
        }

        public bool Checked
        {
            get => _checked;
            set
            {
                if (_checked != value)
                {
                    _checked = value;
                    (Parent as RadioGroup)?.OnChildChecked(this);
                }
            }
        }

        public override bool PerformClick()
        {
            if (!Enabled)
            {
                return false;
            }
            Checked = this is RadioButton || !Checked;
            base.PerformClick();
            return true;
        }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context)
        {
        }
    }

    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context)
        {
        }
    }
}

// Stands in for Android.Views.Window and the enums that go with it (SoftInput, GravityFlags): window settings the
// stand-in keeps but does not draw.
namespace Android.Views
{
    public class Window : Java.Lang.Object
    {
        public WindowManagerLayoutParams Attributes { get; } = new WindowManagerLayoutParams();

        public void SetSoftInputMode(SoftInput mode)
        {
        }

        public void SetGravity(GravityFlags gravity)
        {
        }
    }

    public class WindowManagerLayoutParams : Java.Lang.Object
    {
        public int WindowAnimations { get; set; }
    }

    [System.Flags]
    public enum SoftInput
    {
        StateAlwaysHidden = 0x3,
        StateVisible = 0x4,
        AdjustPan = 0x20,
    }

    [System.Flags]
    public enum GravityFlags
    {
        Left = 0x3,
        Right = 0x5,
        Top = 0x30,
        Bottom = 0x50,
    }
}
